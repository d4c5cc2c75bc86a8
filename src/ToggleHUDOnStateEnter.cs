using UnityEngine;

namespace AdventureCore {

	public class ToggleHUDOnStateEnter : StateMachineBehaviour {
	
		public bool _showHUD = true;

		//OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
		override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {

			// Runs as the transition in starts. An exit toggle on the previous state runs later
			// and overrides this.
			if (_showHUD) {
				GameManager.instance.Hud.ShowHUD();
			} 
			else {
				GameManager.instance.Hud.HideHUDComplete();
			}

		}

	}

}
