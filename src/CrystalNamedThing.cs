/*
 * Serializable copy of a LiveNamedThing, taking its GUID, the text to replace and the current
 * replacement value field by field in the constructor.
 */
using AdvancedInspector;
using System;
using UnityEngine;

namespace AdventureCore {	
	[Serializable]
	public class CrystalNamedThing {
		public string GUID;

		public string ReplacementString;	// Copied from NamedThing.
		public string ReplaceWith;		// The current value.

		public CrystalNamedThing(LiveNamedThing _namedThing) {
			GUID = _namedThing.GUID;
			ReplacementString = _namedThing.ReplacementString;
			ReplaceWith = _namedThing.ReplaceWith;
		}
	}
}
