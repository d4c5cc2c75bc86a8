/*
 * Defines a counter as an asset: scope (World by default), min and max bounds (0 and 1 by
 * default), start value and wrap flag. The live value is not stored here. Increment, Decrement,
 * Set and GetValue pass this asset as the key to the dynamic data manager on the GameManager
 * singleton.
 */
using UnityEngine;

namespace AdventureCore {
	public class CounterData : StaticDataObj {
		
		[SerializeField]
		private DataScope _dataScope = DataScope.World;

		[SerializeField]
		private int _minValue;

		[SerializeField]
		private int _maxValue = 1;

		[SerializeField]
		private int _startValue;

		[SerializeField]
		private bool _wraps;
		
		public DataScope DataScope { get { return _dataScope; } }
		public int MinValue { get { return _minValue; } }
		public int MaxValue { get { return _maxValue; } }
		public int StartValue { get { return _startValue; } }
		public bool Wraps { get { return _wraps; } }

		public void Increment() {
            GameManager.instance._dynamicDataManager.IncrementCounter(this);
        }

        public void Decrement() {
            GameManager.instance._dynamicDataManager.DecrementCounter(this);
        }

        public void Set(int _value) {
            GameManager.instance._dynamicDataManager.SetCounter(this, _value);
        }

		public int GetValue() {
			return GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(this);
		}

		/// <summary>
		/// Only Reset checks that the GameManager instance and its dynamic data manager exist, and
		/// does nothing if either is missing; the other methods use both directly.
		/// </summary>
		public void Reset() {
			if(GameManager.instance != null && GameManager.instance._dynamicDataManager) {
				GameManager.instance._dynamicDataManager.ResetCounter(this);
			}
		}
	}
}
