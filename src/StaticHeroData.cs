/*
 * Starting definition for one hero: enum id, race, start scene, prefab, and arrays of starting
 * equipment, abilities and devices. LiveHeroData.Initialize copies these into runtime state, and a
 * repeated item in StartingEquipment makes that copy throw.
 */
using AdvancedInspector;
using UnityEngine;

namespace AdventureCore {
	public class StaticHeroData : StaticDataObj {
		[SerializeField]
		public HeroNum Hero;

		[SerializeField]
		public HeroRace Race;

		[SerializeField]
		private string _startScene;

		[SerializeField]
		private Hero _prefab;

		[SerializeField, DontAllowSceneObject]
		private ItemData[] _startingEquipment;

		[SerializeField, DontAllowSceneObject]
		private AbilityData[] _startingAbilities;

		[SerializeField, DontAllowSceneObject]
		private AbilityData[] _startingDevices;

		public string StartScene { get { return _startScene; } }
		public Hero Prefab { get { return _prefab; } }
		public ItemData[] StartingEquipment { get { return _startingEquipment; } }
		public AbilityData[] StartingAbilities { get { return _startingAbilities; } }
		public AbilityData[] StartingDevices { get { return _startingDevices; } }
	}
}
