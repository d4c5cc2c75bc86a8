using UnityEngine;

namespace AdventureCore {
	public class TogglePortraitHighlightOnStateEnter : StateMachineBehaviour {

		public bool _highlightEnabled = false;

		// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
		override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {

			// Runs as the transition in starts. The default false switches the highlight off.
			GameManager.instance.Hud.SetPotraitClickyHighlightActive(_highlightEnabled);

		}

	}
}
