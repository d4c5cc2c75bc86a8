/*
 * Serializable record that pairs the scene the hero came from with a spawn Transform, facing and
 * outcome; ToString shows "previous => location" or "Undefined" when no location is set.
 */
using UnityEngine;

namespace AdventureCore
{
	[System.Serializable]
	public class HeroSpawnPoint
	{
		[Tooltip("Name of the previous scene.")]
		public string PreviousScene;

		[Tooltip("Spawn location.")]
		public Transform Location;

		[Tooltip("If enabled, player will face left on spawn, otherwise they will face right.")]
		public Facing Facing;

		public OutcomeSequence Outcome;

		public bool UseForLoader = false;

		public override string ToString()
		{
			if(Location != null)
			{
				return PreviousScene + " => " + Location.name;
			}

			return "Undefined";
		}
	}
}
