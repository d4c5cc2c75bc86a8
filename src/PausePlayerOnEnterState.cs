/*
 * On state entry, pauses or unpauses the current hero's movement depending on _pausePlayer. On
 * exit, it unpauses only when _unpauseOnExit is set.
 */
using UnityEngine;

namespace AdventureCore
{
    public class PausePlayerOnEnterState : StateMachineBehaviour
    {
        public bool _pausePlayer;
        public bool _unpauseOnExit;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_pausePlayer)
            {
                SceneManager.instance.CurrentHero.PauseMovement();
            }
            else
            {
                // With _pausePlayer false, entering the state actively unpauses movement rather
                // than leaving it as it was.
                SceneManager.instance.CurrentHero.UnPauseMovement();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_unpauseOnExit)
            {
                SceneManager.instance.CurrentHero.UnPauseMovement();
            }
        }
    }
}
