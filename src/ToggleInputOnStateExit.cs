using UnityEngine;

namespace AdventureCore {

	public class ToggleInputOnStateExit : StateMachineBehaviour {

		public bool _inputEnabled = true;

		//OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		override public void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {

			// Runs after the next state's enter callbacks, so this setting wins over theirs.
			SceneManager.instance.SetSceneInputEnabled(_inputEnabled);

		}

	}

}
