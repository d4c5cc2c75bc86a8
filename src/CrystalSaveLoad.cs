using System;
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using AdventureCore;

namespace AdventureCore {

    /// <summary>
    /// Root object of a save, holding global counters, parties, named things and NPC state.
    /// </summary>
    [Serializable]
    public class CrystalGameState {
        public List<GuidValue> Counters = new List<GuidValue>();
        public string Ep1Save;
        public int CurrentParty;
        public List<CrystalPartyData> Parties = new List<CrystalPartyData>();
        public List<CrystalNamedThing> NamedThings = new List<CrystalNamedThing>();
        public List<CrystalNPCStateData> NPCData = new List<CrystalNPCStateData>();
    }

    [Serializable]
    public class CrystalPartyData {
        [SerializeField]
        public CrystalHeroData Leader = new CrystalHeroData();
        /// <summary>
        /// Unlike Leader, Followers has no initializer, so it stays null until assigned.
        /// </summary>
        [SerializeField]
        public CrystalHeroData[] Followers;
    }

    [Serializable]
    public class CrystalHeroData {
        public List<GuidValue> Counters = new List<GuidValue>();
        public List<InventoryRecord> Inventory = new List<InventoryRecord>();
        public List<String> Abilities = new List<String>();
        public List<String> Devices = new List<String>();
        public HeroNum HeroId = HeroNum.None;
        public bool Unlocked = false;
        public String Scene;
        public Vector3 Position;
        public Facing Facing;

        /// <summary>
        /// Linear search by Guid, so counter must not be null. When the counter is absent, logs a
        /// warning and returns -1.
        /// </summary>
        internal int GetCounterValue(CounterData counter) {
            foreach (GuidValue pair in Counters) {
                if (pair.Guid == counter.Guid) {
                    return pair.Value;
                }
            }
            Debug.LogWarning("Could not find hero counter " + counter + " in save");
            return -1;
        }
    }

    [Serializable]
    public class GuidValue {
        public string Guid;
        public int Value;

        public GuidValue(string guid, int value) {
            Guid = guid;
            Value = value;
        }
    }

    [Serializable]
    public class InventoryRecord {
        public string Guid;
        public int Quantity;
        /// <summary>
        /// Excluded from serialization, so after loading only Guid and Quantity are restored.
        /// </summary>
        [NonSerialized]
        public ItemData Data;

        /// <summary>
        /// data must not be null, since its Guid is read here. A new record starts at quantity 1.
        /// </summary>
        public InventoryRecord(ItemData data) {
            Data = data;
            Guid = data.Guid;
            Quantity = 1;
        }
    }

    [Serializable]
    public class CrystalNPCStateData {
        public string IdGuid;              //guid of the character int the database
        public string Scene;               //the scene that the character should be in
        public string StartPosObject;      //starting gameObject name to start the character at (searches in its "Positions" in the SceneManager)
        public bool UseScenePosition;      //for NPCs, use the above value, for heroes, use the 'position' parameter.
        public Vector3 Position;           //position of the character in the scene
        public Facing FacingDir;           //which way the character should be facing
        public string ActiveSequenceGuid; //the sequence to execute
        public float SequenceStartDelayTime;//if there is a start delay on the behavior sequence, what should that delay be now?
        public float SequenceEntryTime;     //value used to determine where we resume a looping sequence to start
        public float SequenceFastForwardTime; //should this sequence be fastforwarded to a certain point do to a history trigger
        /// <summary>
        /// Defaults to -1 rather than 0, so an unset index differs from the first entry.
        /// </summary>
        public int SequenceEntryIndex = -1;  //value used to determine where we in an execution sequence is
    }
}
