/*
 * Animator state behaviour that tells the owning Character a one-shot animation has finished. It
 * fires when the state is entered or, if FireOnExit is set, when the state is exited. The
 * Character is looked up on the animator's object and then on its parents, and it is cached in
 * hero once found.
 */
using AdventureCore;
using UnityEngine;

public class AnimFinishMessenger : StateMachineBehaviour
{
    public bool FireOnExit;
    private Character hero;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Fire Animation
        if (FireOnExit == false)
        {
            // Try and find our character
            if (hero == null)
            {
                // If neither lookup finds a Character, hero stays null, no call is made, and the
                // lookup runs again on the next event.
                hero = animator.GetComponent<Character>();
            }

            if (hero == null)
            {
                hero = animator.GetComponentInParent<Character>();
            }

            if (hero != null)
            {
                hero.OneShotAnimationFinished();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (FireOnExit)
        {
            // Try and find our character
            if (hero == null)
            {
                hero = animator.GetComponent<Character>();
            }

            if (hero == null)
            {
                hero = animator.GetComponentInParent<Character>();
            }

            if (hero != null)
            {
                hero.OneShotAnimationFinished();
            }
        }
    }
}
