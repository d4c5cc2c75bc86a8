/*
 * Runs the assigned outcome sequence each time its animator state is entered.
 */
using UnityEngine;
using AdventureCore;

public class OutcomeOnStateEnter : StateMachineBehaviour
{
    public OutcomeSequence Outcome;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Outcome.RunSequence();
    }
}
