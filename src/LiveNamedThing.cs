/*
 * Runtime record of a named text substitution: source GUID, the string to replace and its current
 * replacement. It can be built from a NamedThing asset plus a value, or from three raw strings.
 */
using AdvancedInspector;
using System;
using UnityEngine;

namespace AdventureCore {
	[Serializable]
	public class LiveNamedThing {
		public string GUID;

		public string ReplacementString;	// Copied from NamedThing.
		public string ReplaceWith;		// The current value.

		public LiveNamedThing(NamedThing _namedThing, string _currentValue) {
			GUID = _namedThing.Guid;
			ReplacementString = _namedThing.ReplacementString;
			ReplaceWith = _currentValue;
		}

		public LiveNamedThing(string _GUID, string _ReplacementString, string _currentValue) {
			GUID = _GUID;
			ReplacementString = _ReplacementString;
			ReplaceWith = _currentValue;
		}
	}
}
