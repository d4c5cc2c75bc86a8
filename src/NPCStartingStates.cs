/*
 * Data asset holding an inspector-editable list of NPCStateData entries.
 */
using AdventureCore;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {
	public class NPCStartingStates : StaticDataObj {
		public List<NPCStateData> StartingStates = new List<NPCStateData>();
	}
}
