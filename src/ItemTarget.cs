/*
 * Serializable pairing of an item asset with the conditions and outcome for using it, plus
 * imported message, conversation and one-shot animation fields; ToString shows the item's name or
 * "Undefined".
 */
using UnityEngine;
using AdvancedInspector;

namespace AdventureCore
{
	[System.Serializable]
	public class ItemTarget
	{
		[DontAllowSceneObject]
		public ItemData Item;

		public Condition[] Conditions;

		public OutcomeSequence Outcome;

		//IMPORTED
		[Header("Imported")]

		//imported
		public string[] ImportedInteractMessage;
		public Conversation ImportedInteractConversation;
		public OneShotAnimation.Id ImportedAnimOneShot;

		public override string ToString()
		{
			if(Item != null && Item.name != null)
			{
				return Item.name;
			}

			return "Undefined";
		}
	}
}
