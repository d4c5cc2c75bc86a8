/*
 * Packs several counters into one: input i sets bit i of the output when its counter is nonzero,
 * and the result is written to this component's own Counter. Start subscribes to every input
 * listener, and each later change on an input recomputes the whole value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureCore {

    public class CounterMultiplexer : AbstractCounterListener {

        public CounterListener[] inputs;

        private Dictionary<CounterData, int> _inputValues;
        private Dictionary<CounterData, int> inputValues {
            get {
                if (_inputValues == null) {
                    _inputValues = new Dictionary<CounterData, int>();
                }
                return _inputValues;
            }
        }
        
        protected override void Start() {

            // Checked before anything is added, so a null input leaves nothing subscribed and
            // nothing written.
            foreach (CounterListener listener in inputs) {
                if (listener.Counter == null) {
                    //don't do anything if there are any null inputs
                    return;
                }
            }

            foreach (CounterListener listener in inputs) {
                CounterData counter = listener.Counter;
                int val = GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(counter);
                // Each input needs a distinct counter, since Dictionary.Add throws on a repeated
                // key; the stored value only serves as a membership test in CounterChanged.
                inputValues.Add(counter, val);
                listener.Subscribe(this);
            }

            Output();
        }

        public override void CounterChanged(CounterData counter, int newValue) {
            if (inputValues.ContainsKey(counter)) {
                Output();
            }
        }

        private int OutputValue {
            get {
                int val = 0;
                int bit = 0;
                foreach (CounterListener listener in inputs) {
                    int inVal = GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(listener.Counter);
                    // Example: inputs reading 0, 4 and 1 give 0 | 2 | 4 = 6, which SetCounterValue
                    // then clamps to the output counter's range.
                    val |= (inVal == 0 ? 0 : 1) << bit++ ;
                }
                return val;
            }
        }

        private void Output() {
            if (Counter != null) {
                GameManager.instance._dynamicDataManager.CounterManager.SetCounterValue(Counter, OutputValue);
            } else {
                Debug.LogWarning("Output counter of counter multiplexer attached to " + gameObject + " is null! You should probably assign something to this if you want this to be useful.");
            }
        }
    }
}
