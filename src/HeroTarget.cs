/*
 * Serializable pairing of a hero asset with its conditions and outcome; ToString shows the hero's
 * name or "Undefined".
 */
using UnityEngine;
using AdvancedInspector;

namespace AdventureCore
{
	[System.Serializable]
	public class HeroTarget
	{
		[DontAllowSceneObject]
		public StaticHeroData Hero;

		public Condition[] Conditions;

		public OutcomeSequence Outcome;

		public override string ToString()
		{
			if(Hero != null && Hero.name != null)
			{
				return Hero.name;
			}

			return "Undefined";
		}
	}
}
