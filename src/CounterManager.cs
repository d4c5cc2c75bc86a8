/*
 * Holds the live integer value of each CounterData. Initialize seeds it from the catalog for one
 * DataScope. Increment, Decrement, Set and Reset keep values within each counter's MinValue to
 * MaxValue and report every actual change, with flags describing it, to the game manager and then
 * to the scene manager if one exists. FreezeCounters and MeltCounters copy values to and from
 * GuidValue lists keyed by counter Guid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {

    [System.Serializable]
    public class CounterManager {

        /// <summary>
        /// Only counters added by Initialize or MeltCounters are keys; reading or changing any
        /// other counter makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<CounterData, int> _counters = new Dictionary<CounterData, int>();

        public CounterData[] GetCounters() {
            List<CounterData> list = new List<CounterData>(_counters.Keys);
            return list.ToArray();
        }

        public int[] GetCounterValues() {
            List<int> list = new List<int>(_counters.Values);
            return list.ToArray();
        }

        /// <summary>
        /// Counters of other scopes are left alone; calling again for the same scope resets its
        /// counters to StartValue without notifying anyone.
        /// </summary>
        public void Initialize(StaticDataCatalog catalog, DataScope _scope) {
            foreach (CounterData counter in catalog.Counters) {
                if (counter.DataScope == _scope) {
                    if (!_counters.ContainsKey(counter)) {
                        _counters.Add(counter, counter.StartValue);
                    } else {
                        _counters[counter] = counter.StartValue;
                    }
                }
            }
        }

        private void NotifyCounterChange(CounterData counter, CounterChangedType changeType, int newValue) {
            GameManager.instance.OnCounterChanged(counter, changeType, newValue);

            if (SceneManager.instance != null) {
                SceneManager.instance.OnCounterChanged(counter, changeType, newValue);
            }
        }

        public void IncrementCounter(CounterData counter) {
            int val = _counters[counter];
            // At MaxValue a non-wrapping counter stays put and sends nothing; a wrapping one jumps
            // to MinValue, e.g. with Min 0 and Max 3, 3 becomes 0 with Incremented|Changed and no
            // EqualsMin flag.
            if (val == counter.MaxValue) {
                if (counter.Wraps) {
                    int newVal = counter.MinValue;
                    _counters[counter] = newVal;
                    NotifyCounterChange(counter, CounterChangedType.Incremented | CounterChangedType.Changed, newVal);
                }
            } else {
                int newVal = val + 1;
                _counters[counter] = newVal;
                // EqualsMax is added only when this step lands on the maximum, e.g. 2 to 3 with
                // Max 3.
                NotifyCounterChange(counter, CounterChangedType.Incremented | CounterChangedType.Changed | (newVal == counter.MaxValue ? CounterChangedType.EqualsMax : 0), newVal);
            }
        }

        public void DecrementCounter(CounterData counter) {
            int val = _counters[counter];
            if (val == counter.MinValue) {
                if (counter.Wraps) {
                    int newVal = counter.MaxValue;
                    _counters[counter] = newVal;
                    NotifyCounterChange(counter, CounterChangedType.Decremented | CounterChangedType.Changed, newVal);
                }
            } else {
                int newVal = val - 1;
                _counters[counter] = newVal;
                NotifyCounterChange(counter, CounterChangedType.Decremented | CounterChangedType.Changed | (newVal == counter.MinValue ? CounterChangedType.EqualsMin : 0), newVal);
            }
        }

        public void ResetCounter(CounterData counter) {
            // Goes through SetCounterValue, so StartValue is clamped and only a real change is
            // reported.
            SetCounterValue(counter, counter.StartValue);
        }

        public void SetCounterValue(CounterData counter, int newValue) {
            int val = _counters[counter];
            // The value is clamped before comparing: with Min 0, Max 5 and a current value of 2, a
            // request of 9 stores 5 and sends Changed|EqualsMax. Incremented or Decremented is set
            // only for a step of exactly one, and an unchanged value sends nothing.
            newValue = Mathf.Min(counter.MaxValue, newValue);
            newValue = Mathf.Max(counter.MinValue, newValue);
            _counters[counter] = newValue;
            if (val != newValue) {
                NotifyCounterChange(counter,
                    CounterChangedType.Changed
                    | (newValue == val - 1 ? CounterChangedType.Decremented : 0)
                    | (newValue == val + 1 ? CounterChangedType.Incremented : 0)
                    | (newValue == counter.MinValue ? CounterChangedType.EqualsMin : 0)
                    | (newValue == counter.MaxValue ? CounterChangedType.EqualsMax : 0),
                    newValue);
            }
        }

        public int GetCounterValue(CounterData counter) {
            return _counters[counter];
        }

        /// <summary>
        /// Guids missing from the catalog are skipped; matched values are stored without clamping
        /// or notification, and counters absent from the data keep their current values.
        /// </summary>
        public void MeltCounters(List<GuidValue> data, Dictionary<string, CounterData> counterCatalog) {
            int meltCounters = 0;
            int dataLength = 0;
            foreach (GuidValue pair in data) {
                dataLength++;
                CounterData counter;
                if (counterCatalog.TryGetValue(pair.Guid, out counter)) {
                    _counters[counter] = pair.Value;
                    meltCounters++;
                }
            }
            Debug.Log("Read " + (dataLength) + " counters; Melted " + meltCounters + " counters");
        }

        public void FreezeCounters(List<GuidValue> data) {
            // Cleared first, so the list ends with exactly one entry per counter held.
            data.Clear();
            int freezeCounters = 0;
            foreach (KeyValuePair<CounterData, int> pair in _counters) {
                data.Add(new GuidValue(pair.Key.Guid, pair.Value));
                freezeCounters++;
            }
            Debug.Log("Froze " + freezeCounters + " counters");
        }
    }
}
