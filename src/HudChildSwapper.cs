/*
 * Shows the child object for the HUD's current sprite setting and hides the others, at Start and
 * on each HUD change.
 */
using UnityEngine;

namespace AdventureCore {
	public class HudChildSwapper : MonoBehaviour {
		[SerializeField]
		protected GameObject[] childViews;

	

		protected virtual void Start () {
			GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
			HUDChange (GameManager.instance.Hud.CurrentSpriteSetting);
		}

		public virtual void HUDChange(int _number){
			if (childViews [_number] != null && !childViews [_number].activeSelf) {
				childViews [_number].SetActive (true);
			}
			for (int i = 0; i < childViews.Length; i++) {
				// A GameObject listed at several indices stays active when any of them is chosen,
				// because entries equal to the chosen one are skipped.
				if (i != _number && childViews [_number] != childViews [i] && childViews [i] != null) {
					childViews [i].SetActive (false);
				}
			}
		}

		private void OnDestroy() {
			GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
		}
	}

}
