/*
 * Starts one movement action when an animator state is entered and another when it is exited. When
 * the entry action finishes, it sets an animator parameter through the stored helper.
 */
using UnityEngine;

namespace AdventureCore
{
    public class MoveActionOnState : StateMachineBehaviour
    {
        public MovementAction _moveActionOnEnter;

        public MovementAction _moveActionOnExit;

        private Animator _animator;

        public AnimParamHelper _paramToSetOnEnterMoveEnd;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The animator is cached because the completion callback receives only the action but
            // needs the animator to set the parameter.
            _animator = animator;
            _moveActionOnEnter.StartMovementAction(OnEnterMoveFinished);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The exit action is started with no completion callback.
            _moveActionOnExit.StartMovementAction(null);
        }

        Vector3 originalPos;

        public void OnEnterMoveFinished(MovementAction action)
        {
            _paramToSetOnEnterMoveEnd.SetParam(_animator);
        }
    }
}
