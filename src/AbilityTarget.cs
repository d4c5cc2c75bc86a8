/*
 * Serializable rule for using an ability on a target: conditions, an outcome sequence, and
 * imported message, conversation and one-shot animation data.
 */
using UnityEngine;
using AdvancedInspector;

namespace AdventureCore
{
    [System.Serializable]
    public class AbilityTarget
    {
        [DontAllowSceneObject]
        public AbilityData Ability;

        public Condition[] Conditions;

        public OutcomeSequence Outcome;

        [Header("Imported")]
        public string[] ImportedInteractMessage;
        public Conversation ImportedInteractConversation;
        public OneShotAnimation.Id ImportedAnimOneShot;
    }
}
