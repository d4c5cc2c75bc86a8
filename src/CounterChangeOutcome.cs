/*
 * Serializable entry linking a counter change of a given kind, and for Equals changes a target
 * value, to a Condition and an OutcomeSequence.
 */
using System;
using AdvancedInspector;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureCore {

    [Serializable]
    public class CounterChangeOutcome {
        [DontAllowSceneObject]
        public CounterData Counter;
        public CounterChangedType ChangeType;
        [AdvancedInspector.Inspect("IsEqualsType")]
        public int Value;
        public Condition Condition;
        public OutcomeSequence Outcome;

        /// <summary>
        /// Named by the Inspect attribute on Value as its condition; it needs ChangeType to be
        /// exactly Equals, while ToString only tests the Equals bit.
        /// </summary>
        private bool IsEqualsType() {
            return ChangeType == CounterChangedType.Equals;
        }

        public override string ToString() {
            if (Counter != null) {
                return Counter.name + " " + ChangeType + ((ChangeType & CounterChangedType.Equals) > 0 ? " " + Value : "");
            }
            return "Undefined";
        }
    }
}
