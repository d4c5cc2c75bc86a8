/*
 * Mirrors ActivateVFXOnEnter but fires when the animator state is exited, and a name that finds no
 * object is silently ignored.
 */
using UnityEngine;

namespace AdventureCore
{
    public class ActivateVFXOnExit : StateMachineBehaviour
    {
        public string _vfxName;

        public VFX _vfxToActivate;

        public float _vfxDelay;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_vfxToActivate != null)
            {
                // The delay must be set before the coroutine starts, because Activate reads it and
                // then clears it.
                _vfxToActivate.SetDelay(_vfxDelay);
                _vfxToActivate.StartCoroutine("Activate");
                return;
            }

            GameObject vfx = GameObject.Find(_vfxName);
            if (vfx != null)
            {
                VFX vfxComp = vfx.GetComponent<VFX>();
                vfxComp.SetDelay(_vfxDelay);
                vfxComp.StartCoroutine("Activate");
            }
        }
    }
}
