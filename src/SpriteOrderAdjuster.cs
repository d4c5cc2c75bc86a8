/*
 * Each frame, sets the sorting order of its sprites from a tracked transform's height so that
 * lower objects draw in front, and mirrors that order into the z position.
 */
using UnityEngine;

public class SpriteOrderAdjuster : MonoBehaviour {

	int yPosValue = 100;

	[SerializeField]
	private float yAxisAdjuster;

	[SerializeField]
	private Transform yPos;

	[SerializeField]
	private SpriteRenderer[] sprites;

	// Update is called once per frame
	void Update () {
		// For example, y = 1.5 with an adjuster of 0 gives -150, so the sorting order is -150 and
		// z becomes 0.15.
		float spriteOrder = -(yPos.position.y + yAxisAdjuster) * yPosValue;

		for (int i = 0; i < sprites.Length; i++) {
			sprites[i].sortingOrder = (int)(spriteOrder);
		}

		transform.position = new Vector3(transform.position.x, transform.position.y, -spriteOrder/1000f);
	}
}
