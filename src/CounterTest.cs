/*
 * Serializable check of one counter against a fixed value. TestCounterValue reads the counter
 * either from the game manager's counter manager or from the current party leader, depending on
 * its scope, and applies the chosen ComparisonOp. ToString renders the test for display.
 */
using System;
using System.Text;
using AdvancedInspector;
using UnityEngine;

namespace AdventureCore {

    [Serializable]
    public class CounterTest {
        [DontAllowSceneObject]
        [SerializeField]
        private CounterData _counter;
        public CounterData Counter {
            get { return _counter; }
        }

        [SerializeField]
        private int _value;
        public int Value {
            get { return _value; }
        }

        /// <summary>
        /// The parameterless constructor keeps this default, so a new test checks whether the
        /// counter is greater than 0.
        /// </summary>
        [SerializeField]
        private ComparisonOp _comparison = ComparisonOp.GreaterThan;
        public ComparisonOp Comparison {
            get { return _comparison; }
        }

        public CounterTest() {
        }

        public CounterTest(CounterData counter, ComparisonOp op, int value) {
            _counter = counter;
            _value = value;
            _comparison = op;
        }

        public void SetTestValue(int value) {
            _value = value;
        }
        
        /// <summary>
        /// Returns true only when the counter is set, its value can be read and the comparison
        /// holds, e.g. GreaterThan with Value 2 passes for 3 and fails for 2; a ComparisonOp not
        /// listed in the switch always passes.
        /// </summary>
        public bool TestCounterValue() {
            if (Counter != null) {
                try {
                    int counterValue = GetCounterFromGameManager(Counter); 
                    switch (Comparison) {
                        case ComparisonOp.Equals:
                            if (counterValue != Value) {
                                return false;
                            }
                            break;
                        case ComparisonOp.DoesNotEqual:
                            if (counterValue == Value) {
                                return false;
                            }
                            break;
                        case ComparisonOp.LessThan:
                            if (counterValue >= Value) {
                                return false;
                            }
                            break;
                        case ComparisonOp.GreaterThan:
                            if (counterValue <= Value) {
                                return false;
                            }
                            break;
                        default:
                            break;
                    }
                } catch {
                    Debug.LogWarning("Could not find counter " + Counter.name + " in static data catalog");
                    return false;
                }
            } else {
                return false;
            }
            return true;
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            // Uses UnityEngine.Object's bool conversion, so a missing or destroyed counter yields
            // an empty string.
            if (Counter) {
                sb.Append(AssetNameOf(Counter));
                sb.Append(" ");
                sb.Append(Enum.GetName(Comparison.GetType(), Comparison));
                sb.Append(" ");
                sb.Append(_value);
            }
            return sb.ToString();
        }

        private int GetCounterFromGameManager(CounterData counter) {
            // Any scope other than World is read from the current party leader's own counter
            // manager.
            if (counter.DataScope == DataScope.World) {
                return GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(counter);
            }
            return GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.CounterManager.GetCounterValue(counter);
        }

        private string AssetNameOf(UnityEngine.Object obj) {
            return "";
        }
    }
}
