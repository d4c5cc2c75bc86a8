using UnityEngine;

namespace AdventureCore
{
	public class UpdatePositionOnStateExit : StateMachineBehaviour {


		// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		public string objectName;
		public Vector3 newPosition;

		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			// Moves the first active object with this name; position is in world space.
			GameObject.Find(objectName).transform.position = newPosition;
		}

	}

}
