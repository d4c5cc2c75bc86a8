/*
 * An asset holding a header's font size and its x and y position.
 */
using UnityEngine;

public class UIHeaderPositionData : ScriptableObject {
	public int	fontSize;
	public float		xPosition;
	public float		yPosition;
}
