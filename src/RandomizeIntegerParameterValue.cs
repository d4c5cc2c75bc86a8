/*
 * On state entry, stores a random integer between minValue and maxBound in the named parameter.
 */
using UnityEngine;

public class RandomizeIntegerParameterValue : StateMachineBehaviour {
    public int maxBound = 4;
    public string parameter;
    public int minValue;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        // The int overload of Random.Range excludes its maximum, so minValue 0 and maxBound 4 give
        // 0 to 3.
        animator.SetInteger(parameter, Random.Range(minValue, maxBound));
	}
}
