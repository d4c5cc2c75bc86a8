/*
 * When CounterChanged is called, writes the counter's new value into the configured integer
 * parameter on the assigned Animator, so animator transitions can branch on that counter.
 */
using UnityEngine;

namespace AdventureCore {
    [AddComponentMenu("Adventure/Animation Switcher")]
    public class AnimSwitcher : AbstractCounterListener, ICounterListener {

        [SerializeField] private Animator _animator;
        [SerializeField] private string _parameter;

        public override void CounterChanged(CounterData counter, int newValue) {
            _animator.SetInteger(_parameter, newValue);
        }
    }
}
