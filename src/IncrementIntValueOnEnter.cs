/*
 * On entering its state, adds one to an integer parameter on the animator of the object named
 * objectName if it is found, otherwise on the state's own animator.
 */
using UnityEngine;

public class IncrementIntValueOnEnter : StateMachineBehaviour {
    public string objectName;
    public string paramName;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        GameObject obj = GameObject.Find(objectName);

        if (obj != null)
        {
            animator = obj.GetComponent<Animator>();
        }

        int curVal = animator.GetInteger(paramName);
        // The prefix increment writes the new value, so for example 2 becomes 3.
        animator.SetInteger(paramName, ++curVal);
	}
}
