using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore{
	public class HUDImageSwapper : MonoBehaviour {
		[SerializeField]
		protected Sprite[] sprites;
        private Image image;

		protected virtual void Start () {
			// Subscribes, then applies the current setting now rather than waiting for the next
			// change.
			GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
            image = GetComponent<Image>();
			HUDChange (GameManager.instance.Hud.CurrentSpriteSetting);
		}

		public virtual void HUDChange(int _number){
				//Handles all the null reference exceptions that could happen
				//Probably needs to be changed to make it more efficient.
				if(image == null){
					return;
				}

				// _number must be a valid index into sprites. A null entry hides the image instead
				// of showing a blank sprite.
				image.sprite = sprites [_number];
				if (image.sprite == null) {
					image.enabled = false;
					return;
				}

				image.enabled = true;
		}


		public void UpdateSprite(int _spriteIndex, Sprite _newSprite){
			sprites [_spriteIndex] = _newSprite;

		}

		private void OnDestroy() {
			GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
		}
	}

}
