using UnityEngine;

namespace AdventureCore {

	public class ToggleHUDOnStateExit : StateMachineBehaviour {

		public bool _showHUD = true;

		//OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		override public void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {

			// Runs when the transition out ends, after the next state's enter callbacks, so this
			// value wins.
			if (_showHUD) {
				GameManager.instance.Hud.ShowHUD();
			}
			else {
				GameManager.instance.Hud.HideHUDComplete();
			}

		}

	}

}
