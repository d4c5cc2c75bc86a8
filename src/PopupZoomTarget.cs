/*
 * Scene component holding a popup sprite and pop-in/out styles; ShowPopupZoom hands itself to the
 * HUD for display.
 */
using UnityEngine;

namespace AdventureCore
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class PopupZoomTarget : MonoBehaviour
	{
		public enum PopInTypes { DropIn }
		public enum PopOutTypes { DropOut }

		public Sprite PopUpSprite;

		public PopInTypes PopInType;
		public PopOutTypes PopOutType;

		public void ShowPopupZoom()
		{
			GameManager.instance.Hud.ShowPopupZoom(this);
		}
	}
}
