/*
 * Runtime state for one hero: unlock flag, position, facing, race, scene, counters, inventory,
 * abilities and devices. Initialize fills it from a StaticHeroData asset. FreezeHero writes it
 * into a CrystalHeroData, storing abilities and devices as GUID lists. MeltHero rebuilds it from a
 * CrystalHeroData, resolving GUIDs through catalog dictionaries and skipping any GUID that is not
 * found. Each collection is kept twice: an ordered List and a HashSet or Dictionary index for
 * lookups. Every add and remove updates both.
 */
using AdvancedInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {
	[Serializable]
	public class LiveHeroData {

		[SerializeField]
		public HeroNum Hero;

		[SerializeField]
		public bool Unlocked;

		/// <summary>
		/// Not serialized; Initialize sets it from the name of the hero enum value.
		/// </summary>
		private string _displayName;

		[SerializeField]
		private Hero _heroPrefab;

		/// <summary>
		/// Per-hero counters. FreezeHero and MeltHero go through this manager's own FreezeCounters
		/// and MeltCounters.
		/// </summary>
		private CounterManager _counterManager = new CounterManager();

		private List<AbilityData> _abilities = new List<AbilityData>();
		private HashSet<AbilityData> _abilityIndex = new HashSet<AbilityData>();

		/// <summary>
		/// One record per ItemData. Adding an item that is already held raises that record's
		/// Quantity instead of creating a second entry.
		/// </summary>
		private List<InventoryRecord> _inventory = new List<InventoryRecord>();
		private Dictionary<ItemData, InventoryRecord> _inventoryIndex = new Dictionary<ItemData, InventoryRecord>();

		private List<AbilityData> _devices = new List<AbilityData>();
		private HashSet<AbilityData> _deviceIndex = new HashSet<AbilityData>();

		public Vector3 Position;
		public Facing faceDirection;
		public HeroRace race;

		// Accessors

		public string DisplayName { get { return _displayName; } }
		public Hero HeroPrefab { get { return _heroPrefab; } }
		public CounterManager CounterManager { get { return _counterManager; } }
		public List<AbilityData> Abilities { get { return _abilities; } }
		public List<InventoryRecord> Inventory { get { return _inventory; } }
		public List<AbilityData> Devices { get { return _devices; } }
		public string Scene { get; set; }

		/// <summary>
		/// Resets everything to the asset's starting state. The position comes from the prefab's
		/// transform, and the hero enum is written into the referenced Hero prefab object itself.
		/// </summary>
		public void Initialize(StaticHeroData _data) {
			_heroPrefab = _data.Prefab;
			Position = _data.Prefab.transform.position;
			_heroPrefab.hero = _data.Hero;

			Hero = _data.Hero;
			race = _data.Race;

			_displayName = _data.Hero.ToString();

			_abilities.Clear();
			_abilityIndex.Clear();
			// If an ability appears twice in StartingAbilities, the list holds it twice but the
			// set holds it once.
			for(int i=0; i<_data.StartingAbilities.Length; i++) {
				_abilities.Add(_data.StartingAbilities[i]);
				_abilityIndex.Add(_data.StartingAbilities[i]);
			}

			_devices.Clear();
			_deviceIndex.Clear();
			for(int i=0; i<_data.StartingDevices.Length; i++) {
				_devices.Add(_data.StartingDevices[i]);
				_deviceIndex.Add(_data.StartingDevices[i]);
			}

			_inventory.Clear();
			_inventoryIndex.Clear();
			// Pairing _inventory[i] with StartingEquipment[i] works because the list was just
			// cleared. If the same item appears twice, Dictionary.Add throws ArgumentException.
			for(int i=0; i<_data.StartingEquipment.Length; i++) {
				_inventory.Add(new InventoryRecord(_data.StartingEquipment[i]));
				_inventoryIndex.Add(_data.StartingEquipment[i], _inventory[i]);
			}

			Scene = _data.StartScene;
		}

		/// <summary>
		/// Clears the unlock flag, the three collections and the scene. Counters, position, facing,
		/// race and display name keep their current values.
		/// </summary>
		public void ClearData() {
			Unlocked = false;

			_abilities.Clear();
			_inventory.Clear();
			_devices.Clear();

			_abilityIndex.Clear();
			_inventoryIndex.Clear();
			_deviceIndex.Clear();

			Scene = null;
		}

		void MeltCounters(List<GuidValue> data, Dictionary<string, CounterData> counterCatalog) {
			_counterManager.MeltCounters(data, counterCatalog);
		}

		void FreezeCounters(List<GuidValue> data) {
			_counterManager.FreezeCounters(data);
		}

		/// <summary>
		/// Keeps only saved records whose Guid is in the catalog and attaches the matching ItemData
		/// to each. The saved record objects themselves go into the list. If two records share a
		/// Guid, both stay in the list, but the index points to the later one.
		/// </summary>
		void MeltInventory(List<InventoryRecord> crystalInventory, Dictionary<string, ItemData> itemCatalog) {
			_inventory.Clear();
			_inventoryIndex.Clear();

			int count = 0;
			foreach(InventoryRecord crystalRec in crystalInventory) {
				if (itemCatalog.ContainsKey(crystalRec.Guid)) {
					crystalRec.Data = itemCatalog[crystalRec.Guid];
					_inventory.Add(crystalRec);
					_inventoryIndex[crystalRec.Data] = crystalRec;

					count++;
				}
			}
		}

		/// <summary>
		/// Overwrites the given list with the GUID of each ability, in list order.
		/// </summary>
		void FreezeAbilities(List<string> crystalAbilities) {
			crystalAbilities.Clear();
			foreach(AbilityData data in _abilities) {
				crystalAbilities.Add(data.Guid);
			}
		}

		/// <summary>
		/// Rebuilds both collections from GUIDs and skips any GUID missing from the catalog.
		/// MeltDevices uses the same ability catalog.
		/// </summary>
		void MeltAbilities(List<string> crystalAbilities, Dictionary<string, AbilityData> abilityCatalog) {
			_abilities.Clear();
			_abilityIndex.Clear();

			foreach(string crystalId in crystalAbilities) {
				if(abilityCatalog.ContainsKey(crystalId) == true) {
					AbilityData abilityData = abilityCatalog[crystalId];
					_abilities.Add(abilityData);
					_abilityIndex.Add(abilityData);
				}
			}
		}

		void FreezeDevices(List<string> crystalDevices) {
			crystalDevices.Clear();
			foreach(AbilityData data in _devices) {
				crystalDevices.Add(data.Guid);
			}
		}

		void MeltDevices(List<string> crystalDevices, Dictionary<string, AbilityData> abilityCatalog) {
			_devices.Clear();
			_deviceIndex.Clear();

			foreach(string crystalId in crystalDevices) {
				if(abilityCatalog.ContainsKey(crystalId) == true) {
					AbilityData abilityData = abilityCatalog[crystalId];
					_devices.Add(abilityData);
					_deviceIndex.Add(abilityData);
				}
			}
		}

		/// <summary>
		/// Inventory is rebuilt as new records holding each item and its quantity, so later changes
		/// to live records do not touch the frozen copy. Counters, abilities and devices are
		/// written into lists that must already exist on crystalHero.
		/// </summary>
		public void FreezeHero(CrystalHeroData crystalHero) {
			crystalHero.HeroId = Hero;
			crystalHero.Unlocked = Unlocked;

			// Freeze basic data.
			FreezeCounters(crystalHero.Counters);
			crystalHero.Inventory = _inventory.ConvertAll(r => new InventoryRecord(r.Data) { Quantity = r.Quantity });
			FreezeAbilities(crystalHero.Abilities);
			FreezeDevices(crystalHero.Devices);
			crystalHero.Scene = Scene;
			crystalHero.Position = Position;
			crystalHero.Facing = faceDirection;
		}

		/// <summary>
		/// Restores counters, inventory, abilities, devices, then scene, position, facing and
		/// unlock flag. Hero and race are not read from the crystal, so they keep whatever this
		/// object already held.
		/// </summary>
		public void MeltHero(CrystalHeroData crystalHero, Dictionary<string, CounterData> counterCatalog, Dictionary<string, ItemData> itemCatalog, Dictionary<string, AbilityData> abilityCatalog) {
			MeltCounters(crystalHero.Counters, counterCatalog);
			MeltInventory(crystalHero.Inventory, itemCatalog);
			MeltAbilities(crystalHero.Abilities, abilityCatalog);
			MeltDevices(crystalHero.Devices, abilityCatalog);

			Scene = crystalHero.Scene;
			Position = crystalHero.Position;
			faceDirection = crystalHero.Facing;
			Unlocked = crystalHero.Unlocked;
		}

		/// <summary>
		/// Nulls are skipped, so an empty or all-null array returns true. Holding a record counts,
		/// whatever its Quantity.
		/// </summary>
		public bool HasItems(ItemData[] items) {
			for(int i=0; i<items.Length; i++) {
				if(items[i] == null) {
					continue;
				}
				if(_inventoryIndex.ContainsKey(items[i]) == false) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true on the first non-null item held. An empty or all-null array returns false.
		/// </summary>
		public bool HasOneOfItems(ItemData[] items) {
			for(int i=0; i<items.Length; i++) {
				if(items[i] == null) {
					continue;
				}
				if(_inventoryIndex.ContainsKey(items[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false as soon as any non-null item is held. An empty array returns true.
		/// </summary>
		public bool DoesNotHaveItems(ItemData[] items) {
			for(int i=0; i<items.Length; i++) {
				if(items[i] == null) {
					continue;
				}
				if(_inventoryIndex.ContainsKey(items[i])) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A held item gains one Quantity. A new item gets a record at the front of the list, so
		/// the newest items come first. If an item appears twice in the array, the first occurrence
		/// creates the record and the second increments it.
		/// </summary>
		public void AddItems(ItemData[] items) {
			for(int i=0; i<items.Length; i++) {
				ItemData item = items[i];
				if(item == null) {
					continue;
				}
				if(_inventoryIndex.ContainsKey(item)) {
					_inventoryIndex[item].Quantity++;
				}
				else {
					InventoryRecord newRecord = new InventoryRecord(item);
					_inventory.Insert(0, newRecord);
					_inventoryIndex.Add(item, newRecord);
				}
			}
		}

		/// <summary>
		/// A record above 1 is decremented; otherwise it is removed from the list and the index.
		/// For example, a record at 2 drops to 1 on one call and disappears on the next. Items not
		/// held are skipped.
		/// </summary>
		public void RemoveItems(ItemData[] items) {
			for(int i=0; i<items.Length; i++) {
				ItemData item = items[i];
				if(item == null) {
					continue;
				}
				if(_inventoryIndex.ContainsKey(item)) {
					InventoryRecord record = _inventoryIndex[item];
					if(record.Quantity > 1) {
						record.Quantity--;
					}
					else {
						_inventory.Remove(record);
						_inventoryIndex.Remove(item);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the item checks there is no null skip: a null entry only matches if null itself
		/// was added to the set.
		/// </summary>
		public bool HasAbilities(AbilityData[] abilities) {
			for(int i=0; i<abilities.Length; i++) {
				if(_abilityIndex.Contains(abilities[i]) == false) {
					return false;
				}
			}
			return true;
		}

		public bool DoesNotHaveAbilities(AbilityData[] abilities) {
			for(int i=0; i<abilities.Length; i++) {
				if(_abilityIndex.Contains(abilities[i])) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Skips abilities already in the set, including repeats within the array. New abilities go
		/// to the end of the list, while new items go to the front.
		/// </summary>
		public void AddAbilities(AbilityData[] abilities) {
			for(int i=0; i<abilities.Length; i++) {
				if(_abilityIndex.Contains(abilities[i]) == false) {
					_abilityIndex.Add(abilities[i]);
					_abilities.Add(abilities[i]);
				}
			}
		}

		/// <summary>
		/// List.Remove takes out only the first matching entry.
		/// </summary>
		public void RemoveAbilities(AbilityData[] abilities) {
			for(int i=0; i<abilities.Length; i++) {
				if(_abilityIndex.Contains(abilities[i])) {
					_abilities.Remove(abilities[i]);
					_abilityIndex.Remove(abilities[i]);
				}
			}
		}

		/// <summary>
		/// The device methods follow the ability methods step for step, using _devices and
		/// _deviceIndex.
		/// </summary>
		public bool HasDevices(AbilityData[] devices) {
			for(int i=0; i<devices.Length; i++) {
				if(_deviceIndex.Contains(devices[i]) == false) {
					return false;
				}
			}
			return true;
		}

		public bool DoesNotHaveDevices(AbilityData[] devices) {
			for(int i=0; i<devices.Length; i++) {
				if(_deviceIndex.Contains(devices[i])) {
					return false;
				}
			}
			return true;
		}

		public void AddDevices(AbilityData[] devices) {
			for(int i=0; i<devices.Length; i++) {
				if(_deviceIndex.Contains(devices[i]) == false) {
					_deviceIndex.Add(devices[i]);
					_devices.Add(devices[i]);
				}
			}
		}

		public void RemoveDevices(AbilityData[] devices) {
			for(int i=0; i<devices.Length; i++) {
				if(_deviceIndex.Contains(devices[i])) {
					_devices.Remove(devices[i]);
					_deviceIndex.Remove(devices[i]);
				}
			}
		}
	}
}
