using UnityEngine;

namespace AdventureCore {

	public class SetSortOrderOnStateExit : StateMachineBehaviour {

		public string objName;
		public int sortingOrder = 0;

		//OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
			if (!string.IsNullOrEmpty(objName)) {
				// Find sees only active objects. The object must have a SpriteRenderer; if none is
				// found, nothing changes.
				GameObject go = GameObject.Find(objName);
				if (go) {
					go.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
				}
			}
		}

	}

}
