/*
 * An asset holding two font colours and two stroke colours for a UI header.
 */
using UnityEngine;

public class UIHeaderColorData : ScriptableObject
{
	public Color fontColor;
	public Color fontColor2;
	public Color strokeColor;
	public Color strokeColor2;
}
