/*
 * Pans the camera through GameManager to a named target when an animator state is entered. If
 * _panBackOnExit is set, it pans back to "Hero" on exit, using the same offset and duration both
 * ways.
 */
using UnityEngine;

namespace AdventureCore
{
    public class PanToTargetOnState : StateMachineBehaviour
    {
        public string _panTarget;

        public float _panTime;

        public bool _panBackOnExit;

        public Vector3 ZoomOffset;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Only null is skipped; an empty name is still passed on.
            if (_panTarget != null)
            {
                GameManager.instance.PanToTarget(_panTarget, ZoomOffset, _panTime);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_panTarget != null && _panBackOnExit)
            {
                GameManager.instance.PanToTarget("Hero", ZoomOffset, _panTime);
            }
        }
    }
}
