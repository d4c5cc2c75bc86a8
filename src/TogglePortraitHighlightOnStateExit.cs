using UnityEngine;

namespace AdventureCore {
	public class TogglePortraitHighlightOnStateExit : StateMachineBehaviour {

		public bool _highlightEnabled = false;

		// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		override public void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {

			// Runs after the next state's enter callbacks, so this value overrides theirs.
			GameManager.instance.Hud.SetPotraitClickyHighlightActive(_highlightEnabled);

		}

	}
}
