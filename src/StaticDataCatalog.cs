/*
 * Single asset holding inspector lists of static data by kind: abilities, items, counters,
 * conversations, named things, NPC ids, goal sequences, trial items and testimony sequences.
 */
using AdvancedInspector;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {
	public class StaticDataCatalog : StaticDataObj {
		
		public List<AbilityData> Abilities = new List<AbilityData>();

		public List<ItemData> Items = new List<ItemData>();

		public List<CounterData> Counters = new List<CounterData>();

		public List<Conversation> Conversations = new List<Conversation>();
		
		public List<NamedThing> NamedThings = new List<NamedThing>();
		
		public List<NPCId> NPCIds = new List<NPCId>();
		
		public List<NPCGoalSequence> NPCGoalSequences = new List<NPCGoalSequence>();
		
		public List<TrialItemData> TrialItems = new List<TrialItemData>();

		public List<TestimonySequence> TestimonySequences = new List<TestimonySequence>();
	}
}
