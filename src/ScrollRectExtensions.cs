/*
 * Extension methods that move a ScrollRect by normalized position, where a y of 1 is the top and 0
 * is the bottom.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{	
	public static class ScrollRectExtensions
	{
		public static void ScrollToTop(this ScrollRect scrollRect)
		{
			scrollRect.normalizedPosition = new Vector2(0, 1);
		}

		public static void ScrollToBottom(this ScrollRect scrollRect)
		{
			scrollRect.normalizedPosition = new Vector2(0, 0);
		}

		public static void AnimatedScrollToBottom(this ScrollRect scrollRect)
		{
			if(scrollRect != null)
			{
				// Tweens y from its current value down to 0 over 0.1 seconds; a null scroll rect
				// does nothing.
				LeanTween.value(scrollRect.gameObject, (value) =>
				{
					scrollRect.normalizedPosition = new Vector2(0, value);
				}, scrollRect.normalizedPosition.y, 0, 0.1f);
			}
		}
	}
}
