/*
 * On state entry, asks the EventTrigger on the Animator's object to run the outcome named by
 * OutcomeType.
 */
using UnityEngine;
using AdventureCore;

public class OnAnimStateBeginString : StateMachineBehaviour
{
    [SerializeField]
    private string OutcomeType;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<EventTrigger>().TriggerString(OutcomeType);
    }
}
