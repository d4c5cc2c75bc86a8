/*
 * Hides the renderer on the animated object when the Animator leaves this state.
 */
using UnityEngine;

public class DisableRendererOnExitState : StateMachineBehaviour
{

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<Renderer>().enabled = false;
    }
}
