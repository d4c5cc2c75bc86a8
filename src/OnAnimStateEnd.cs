/*
 * On state exit, runs the single sequence of the EventTrigger on the Animator's object, if that
 * object has one.
 */
using UnityEngine;

public class OnAnimStateEnd : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EventTrigger eventTrigger = animator.GetComponent<EventTrigger>();
        if (eventTrigger != null)
        {
            eventTrigger.Trigger();
        }
    }
}
