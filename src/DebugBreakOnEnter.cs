/*
 * Pauses the Unity editor through Debug.Break each time the animator state carrying this behaviour
 * is entered.
 */
using UnityEngine;

public class DebugBreakOnEnter : StateMachineBehaviour {

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Debug.Break();
	}
}
