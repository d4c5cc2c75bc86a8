/*
 * Runs the assigned outcome sequence each time its animator state is exited.
 */
using UnityEngine;
using AdventureCore;

public class OutcomeOnStateExit : StateMachineBehaviour
{
    public OutcomeSequence Outcome;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Outcome.RunSequence();
    }
}
