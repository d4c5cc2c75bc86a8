/*
 * Plays an effect by firing the Animator's "Activate" trigger from a coroutine, optionally after a
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Animator))]
    public class VFX : MonoBehaviour
    {
        float _delay = 0;

        [SerializeField]
        float _vfxDelay;

        [HideInInspector]
        public bool isFinished;

        public IEnumerator Activate()
        {
            // A delay of zero, including one set with SetDelay(0), falls back to the serialized
            // _vfxDelay. Example: with _vfxDelay 1.5, the coroutine waits 1.5 seconds.
            if (_delay == 0)
                _delay = _vfxDelay;

            if (_delay > 0)
                yield return new WaitForSeconds(_delay);

            GetComponent<Animator>().SetTrigger("Activate");

            // Resetting the delay means a value from SetDelay applies to one activation only.
            _delay = 0;
        }

        public void SetDelay(float delay)
        {
            _delay = delay;
        }
    }
}
