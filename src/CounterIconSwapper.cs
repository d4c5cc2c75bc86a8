/*
 * Swaps HUD icons in response to counters: each CounterAbilitySwap entry names a counter and the
 * sprites to use. When that counter changes, the entry is stamped with the new value and handed to
 * the HUD as an item swap or an ability swap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {

    [Serializable]
    public class CounterAbilitySwap {
        [Tooltip("Are we swapping an item icon or an ability icon.")]
        public bool isItem;
        [Tooltip("The counter we are linking this swap to.")]
        public CounterData Counter;
        [Tooltip("The icons that swap to the ability will have.")]
        public Sprite swapIcon; //ability icon
        [Tooltip("The icons that swap to the ability will have.")]
        public Sprite[] swapIcons; //use this instead for items
        [Tooltip("The name of the ability we are swapping, used to lookup. Use displayName.")]
        public string AbilityName;
        /// <summary>
        /// Filled in by CounterChanged just before the entry is passed to the HUD, so the HUD can
        /// read the current counter value from it.
        /// </summary>
        [HideInInspector]
        public int counterValue;
    }

    public class CounterIconSwapper : AbstractMultiCounterListener {

        [SerializeField]
        private CounterAbilitySwap[] _counterSwaps;

        private Dictionary<CounterData, CounterAbilitySwap> _counterAbilitySwaps = new Dictionary<CounterData, CounterAbilitySwap>();

        public override ICollection<CounterData> Counters => _counterAbilitySwaps.Keys;

        public void Awake() {
            if (_counterSwaps == null) {
                return;
            }
            for (int i = 0; i < _counterSwaps.Length; i++) {
                CounterAbilitySwap swap = _counterSwaps[i];
                // The first entry for a counter wins here, but CounterChanged scans the whole
                // array, so later entries for the same counter are still updated and sent.
                if (swap.Counter != null && !_counterAbilitySwaps.ContainsKey(swap.Counter)) {
                    _counterAbilitySwaps.Add(swap.Counter, swap);
                }
            }
        }

        void Update() {

        }

        public override void CounterChanged(CounterData counter, int newValue) {
            for (int i = 0; i < _counterSwaps.Length; ++i) {
                if (_counterSwaps[i].Counter == counter) {
                    _counterSwaps[i].counterValue = newValue;
                    // isItem decides which HUD method receives the entry.
                    if (_counterSwaps[i].isItem) {
                        GameManager.instance.Hud.SwapItemIcon(_counterSwaps[i]);
                    } else {
						GameManager.instance.Hud.SwapAbilityIcon(_counterSwaps[i]);
                    }
                }
            }
        }

        protected override void RegisterCounters() {
            base.RegisterCounters();
        }
    }
}
