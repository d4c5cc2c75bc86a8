/*
 * On state exit, asks the EventTrigger on the Animator's object to run the outcome named by
 * OutcomeType.
 */
using UnityEngine;

public class OnAnimStateEndString : StateMachineBehaviour
{
    [SerializeField]
    private string OutcomeType;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<EventTrigger>().TriggerString(OutcomeType);
    }
}
