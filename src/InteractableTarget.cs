using UnityEngine;
using AdvancedInspector;

namespace AdventureCore
{
	[System.Serializable]
	public class InteractableTarget
	{
		/// <summary>
		/// Scene objects are refused here, so only asset references can be assigned.
		/// </summary>
		[DontAllowSceneObject]
		public TargetId TargetId;

		public Condition[] Conditions;

		/*if enabled, then the character will always meaningfully approach the target object,
		* which suppresses, for example, the "out of reach" callout
		*/
		public bool MustApproachOverride;

		public OutcomeSequence Outcome;

		public Sprite CursorHighlightOverride;
		public Vector2 CursorHighlightHotspot;

		//IMPORTED
		[Header("Imported")]

		//imported
		public string[] ImportedInteractMessage;
		public Conversation ImportedInteractConversation;
		public OneShotAnimation.Id ImportedAnimOneShot;

		/// <summary>
		/// Label for this entry: the target's name, or Undefined while TargetId is unassigned.
		/// </summary>
		public override string ToString()
		{
			if(TargetId != null && TargetId.name != null)
			{
				return TargetId.name;
			}

			return "Undefined";
		}
	}
}
