/*
 * PopupZoomManager shows a PopupZoomTarget's sprite on the HUD by dropping it from a start point
 * to the centre with a bouncing tween, and later drops it out to an end point. _zoomAnimating is
 * set while either tween runs, so EndPopupZoom refuses to start during an animation. When the
 * drop-out finishes, the image is reset and hidden and the HUD returns to the Explore state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
	public class PopupZoomManager : MonoBehaviour
	{
		public Image PopupSprite;
		public RectTransform CenteredPos;

		[Header("Drop In/Out")]
		public RectTransform DropInStartPos;
		public RectTransform DropOutEndPos;

		public float DropTime = 0.75f;

		private PopupZoomTarget _currZoomTarget;

		private bool _zoomAnimating = false;

		void Start()
		{
			PopupSprite.enabled = false;
		}

		public void ShowPopupZoom(PopupZoomTarget zoomTarget)
		{
			_currZoomTarget = zoomTarget;

			PopupSprite.enabled = true;
			PopupSprite.sprite = _currZoomTarget.PopUpSprite;

			//keep size of image in 1:1
			PopupSprite.SetNativeSize();

			_zoomAnimating = true;

			//"pop" in
			PopupZoomTarget.PopInTypes popIn = zoomTarget.PopInType;
			switch(popIn)
			{
			case PopupZoomTarget.PopInTypes.DropIn:
				PopupSprite.rectTransform.position = DropInStartPos.position;
				LeanTween.move(PopupSprite.rectTransform, CenteredPos.position, DropTime).setEase(LeanTweenType.easeOutBounce).setOnComplete(OnZoomShowComplete);
				break;
			}
		}

		public bool EndPopupZoom()
		{
			// Returns false while any tween is running, including the drop-in, so the caller knows
			// the popup was not closed.
			if(_zoomAnimating) return false;
			
			_zoomAnimating = true;

			//"pop" out
			PopupZoomTarget.PopOutTypes popOut = _currZoomTarget.PopOutType;
			switch(popOut)
			{
			case PopupZoomTarget.PopOutTypes.DropOut:
				LeanTween.move(PopupSprite.gameObject, DropOutEndPos.transform.position, DropTime).setEase(LeanTweenType.easeInOutBack).setOnComplete(OnZoomHideComplete);
				break;
			}

			return true;
		}

		void OnZoomShowComplete()
		{
			_zoomAnimating = false;
		}

		void OnZoomHideComplete()
		{
			// Resets the position to zero after hiding; the next show places the image at
			// DropInStartPos again.
			PopupSprite.rectTransform.position = Vector2.zero;

			PopupSprite.enabled = false;
			_zoomAnimating = false;

			GameManager.instance.Hud.ChangeState(HudState.Explore);
		}
	}
}
