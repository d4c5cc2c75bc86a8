/*
 * Moves its RectTransform up by HeightOffset every frame after animation has run, and passes the
 * choices-down animation event on to the active conversation UI.
 */
using UnityEngine;

public class ConversationUIAnimHelper : MonoBehaviour
{
	public float HeightOffset;

	private RectTransform _backgroundTransform;
	
	void Awake ()
	{
		_backgroundTransform = transform as RectTransform;
	}

	public void OnChoicesDownFinished()
	{
		AdventureCore.GameManager.instance.Hud.GetActiveConversationUI().OnAnimFinished();
	}

	void LateUpdate()
	{
		// Adds the offset to whatever position is present at LateUpdate, which runs after the
		// frame's animation has been applied.
		_backgroundTransform.anchoredPosition = new Vector2(_backgroundTransform.anchoredPosition.x, _backgroundTransform.anchoredPosition.y + HeightOffset);
	}
}
