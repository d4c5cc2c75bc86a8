using UnityEngine;

namespace AdventureCore {

	public class ToggleInputOnStateEnter : StateMachineBehaviour {

		public bool _inputEnabled = true;

		//OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
		override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {

			// Runs as the transition in starts. An exit toggle on the previous state runs later.
			SceneManager.instance.SetSceneInputEnabled(_inputEnabled);
		
		}

	}

}
