/*
 * Data asset pairing a string to replace with its initial replacement. Set passes a new value to
 * the dynamic data manager, using this asset as the key.
 */
using AdventureCore;
using AdvancedInspector;
using UnityEngine;

namespace AdventureCore {
	[SerializeField]
	public class NamedThing : StaticDataObj {
		public string ReplacementString;

		public string ReplaceWithInitial;
		
		public void Set(string _value) {
			GameManager.instance._dynamicDataManager.ChangeNamedThingValue(this, _value);
		}
	}
}
