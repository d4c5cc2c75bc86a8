using System.Collections.Generic;
using UnityEngine;
using AdventureCore.Editor;

namespace AdventureCore {
    /// Static Data Manager is responsible for handling all static data in the game.
    /// Static data is data that is not modified in game. This data should only be
    /// modified by the developers (e.g. lists of items, etc).
    public class StaticDataManager : MonoBehaviour {
        [SerializeField] private StaticDataCatalog _staticDataCatalog;
        [SerializeField] private StaticPartyData[] _heroData;

        public StaticDataCatalog DataCatalog { get { return _staticDataCatalog; } }
        /// <summary>
        /// This returns the serialized array itself, so element changes made through it alter the
        /// data held here.
        /// </summary>
        public StaticPartyData[] HeroData    { get { return _heroData;         } }

        // catalogs for fast lookup at runtime; populate whenever we want to do lookups
        // it is expensive enough that we cant do it each time
        [System.NonSerialized] public Dictionary<string, CounterData>       _counterCatalog       = new Dictionary<string, CounterData> ();
        /// <summary>
        /// NonSerialized means Unity does not save these. They start empty in each session, so
        /// InitializeValues must rebuild them.
        /// </summary>
        [System.NonSerialized] public Dictionary<string, ItemData>          _itemCatalog          = new Dictionary<string, ItemData> ();
        [System.NonSerialized] public Dictionary<string, AbilityData>       _abilityCatalog       = new Dictionary<string, AbilityData> ();
        [System.NonSerialized] public Dictionary<string, NamedThing>        _NamedThingCatalog    = new Dictionary<string, NamedThing> ();
        [System.NonSerialized] public Dictionary<string, NPCId>             _NPCIdsCatalog        = new Dictionary<string, NPCId> ();
        [System.NonSerialized] public Dictionary<string, NPCGoalSequence>   _NPCGoalSequenceCatalog = new Dictionary<string, NPCGoalSequence>();
        [System.NonSerialized] public Dictionary<string, TrialItemData>     _TrialItemDataCatalog = new Dictionary<string, TrialItemData>();

        public NPCStartingStates NPCStartingStates;

        [SerializeField] private LevelToBackgrounds _SceneNameToBackgrounds;

        public LevelToBackgrounds SceneNameToBackgrounds => _SceneNameToBackgrounds;

        /// <summary>
        /// The dictionaries are never cleared. Calling this again overwrites matching Guids but
        /// keeps entries that were since removed from the catalog. Until the first call, every
        /// lookup is empty, and a null catalog throws here.
        /// </summary>
        public void InitializeValues () {
            foreach (CounterData staticData in _staticDataCatalog.Counters) {
                // Indexer assignment rather than Add, so a duplicate Guid keeps the last entry
                // instead of throwing. A null Guid still throws.
                _counterCatalog[staticData.Guid] = staticData;
            }

            foreach (ItemData staticData in _staticDataCatalog.Items) {
                _itemCatalog[staticData.Guid] = staticData;
            }

            foreach (AbilityData staticData in _staticDataCatalog.Abilities) {
                _abilityCatalog[staticData.Guid] = staticData;
            }

            foreach (NamedThing staticData in _staticDataCatalog.NamedThings) {
                _NamedThingCatalog[staticData.Guid] = staticData;
            }

            //NPC Ids catalog
            foreach (NPCId staticData in _staticDataCatalog.NPCIds)
            {
                _NPCIdsCatalog[staticData.Guid] = staticData;
            }

            // NPC Goal Sequences catalog
            foreach (NPCGoalSequence staticData in _staticDataCatalog.NPCGoalSequences)
            {
                _NPCGoalSequenceCatalog[staticData.Guid] = staticData;
            }

            // Trial Item data catalog
            foreach (TrialItemData staticData in _staticDataCatalog.TrialItems)
            {
                _TrialItemDataCatalog[staticData.Guid] = staticData;
            }
        }
    }
}
