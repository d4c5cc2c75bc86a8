/*
 * Plays a named sound when an animator state is entered. It looks for the AudioSource object first
 * among objects tagged "SFX", then by a scene-wide name lookup, and does nothing if neither search
 * finds it.
 */
using UnityEngine;

namespace AdventureCore
{
    public class ActivateSFXOnEnter : StateMachineBehaviour
    {
        public string _sfxName;

        public float _sfxDelay;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            GameObject sfx = null;

            GameObject[] sfxs = GameObject.FindGameObjectsWithTag("SFX");
            for (int i = 0; i < sfxs.Length; ++i)
            {
                // The first tagged object whose name matches wins, and later duplicates are
                // ignored.
                if (sfxs[i].name == _sfxName)
                {
                    sfx = sfxs[i];
                    break;
                }
            }

            if (sfx == null)
            {
                sfx = GameObject.Find(_sfxName);
            }

            if (sfx != null)
            {
                // PlayDelayed takes the delay in seconds.
                sfx.GetComponent<AudioSource>().PlayDelayed(_sfxDelay);
            }
        }
    }
}
