using UnityEngine;

namespace AdventureCore {

	public class ZoomToTargetOnState : StateMachineBehaviour {

		public float _zoomTarget;
		public float _cameraHeightOffset;

		//OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

			// The offset adds to the current height on each entry: an offset of 2 entered twice
			// raises the camera by 4.
			GameManager.instance.MainCamera.transform.position = new Vector3(
				GameManager.instance.MainCamera.transform.position.x,
				GameManager.instance.MainCamera.transform.position.y + _cameraHeightOffset,
				GameManager.instance.MainCamera.transform.position.z);
			// The size is set outright, so repeat entries do not compound.
			GameManager.instance.MainCamera.orthographicSize = _zoomTarget;
		}

	}

}
