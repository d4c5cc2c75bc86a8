/*
 * Holds one player action's serialized settings and decides what happens when the player uses it.
 * Engage runs when the verb is applied directly to something. It checks the activation conditions,
 * then either hands the verb to SceneManager for targeting mode when interactable or item targets
 * exist, or records the static active verb and interactable and runs the verb's own outcome.
 * Target resolves a clicked interactable, inventory slot or ability slot against the matching
 * target list. It runs that entry's outcome or its imported message, conversation and animation,
 * and otherwise falls back to the default fail outcome. The last target outcome and conversation
 * id that Target stores are read later by IsInteractionRunning to tell whether the interaction is
 * still playing.
 */
using System;
using UnityEngine;
using AdvancedInspector;

/// <summary>
/// Verbs are player actions. Each verb can have many interactable targets.
/// This corresponds to a button on the verb bar and in the inventory.
/// </summary>
namespace AdventureCore
{
    [Serializable]
    /// <summary> An Action the player can take</summary>
    public class Verb
    {
        /// <summary>
        /// Returned by Name and ToString, and the only field the string constructor sets.
        /// </summary>
        [Tooltip("Shows  name of the verb. Use \"Look\" for left click actions.")]
        [SerializeField] private string _name;
        [SerializeField] private bool _defaultVerb;
        [Tooltip("This is used only if Bypass Menu is turned on.")]
        [SerializeField] CursorType _cursorOverride = CursorType.HotSpot;
        /// <summary>
        /// ShouldApproachTarget combines this with each target's MustApproachOverride by
        /// exclusive-or, so an override of true flips this value rather than forcing an approach.
        /// </summary>
        [Tooltip("The player must approach the interactable to use this verb.")]
        [SerializeField] bool _mustApproach = true;
        /// <summary>
        /// When true, HasExitOutcome reports false whatever the outcome sequence contains.
        /// </summary>
        [Tooltip("Ignore exit outcome for cursor purposes")]
        [SerializeField] bool _ignoreExitOutcomeForCursor;
        /* -- PROPERTIES -- */
        public string Name { get => _name; } /// <summary> Name of the verb</summary>
        public bool DefaultVerb { get => _defaultVerb; }
        public CursorType CursorOverride { get => _cursorOverride;}
        public bool MustApproach { get => _mustApproach;}
        public OutcomeSequence Outcome { get => _outcome; }
        /// <summary>
        /// The setters replace whole arrays, and Engage, Target and the lookups below read these
        /// same fields directly, so a new array takes effect on the next call.
        /// </summary>
        public InteractableTarget[] InteractTargetList { get => _interactableTargets; set => _interactableTargets = value; }
        public ItemTarget[] ItemTargetList { get => _itemTargets; set => _itemTargets = value; }
        public AbilityTarget[] AbilityTargetList { get => _abilityTargets; set => _abilityTargets = value; }
        // The conditions that make this verb visible
        [Tooltip("Conditions for this verb to actually be selectable.")]
        [SerializeField][Header("Conditions")] private Condition[] _visibilityConditions;
        /// <summary>
        /// Only Engage checks these; Target and GetHighlightCursorOverride test each target entry's
        /// own conditions instead. HasCondition also searches this array.
        /// </summary>
        [Tooltip("Conditions for this verb to act. Note that this verb can still act, but fail due to activation conditions not met. See Fail Outcome")]
        [SerializeField] private Condition[] _activationConditions;
        /// <summary>
        /// True when every visibility condition is satisfied, and an empty array means the verb is
        /// always visible. The loop returns at the first unsatisfied condition, so later conditions
        /// are not evaluated.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (_visibilityConditions.Length == 0) { return true; }

                foreach (Condition c in _visibilityConditions)
                {
                    if (!c.IsSatisfied)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Tooltip("A list of targets this verb can interact with. Primarily used with items and abilities.")]
        [SerializeField]
        [Header("Target")]
        private InteractableTarget[] _interactableTargets;

        /// <summary>
        /// When set, both GetInteractableTarget overloads return _defaultInteractableOutcome for an
        /// Interactable that has no matching entry. Target then runs that default's outcome instead
        /// of _defaultTargetFail.
        /// </summary>
        [Tooltip("If we should be running the default interactable outcome")]
        [SerializeField]
        private bool runDefaultInteractable;

        [Tooltip("When we interact with an interactable and find that there is not a specific one for that interactable, do this.")]
        [SerializeField]
        private InteractableTarget _defaultInteractableOutcome;

        [Tooltip("A list of item targets this verb can interact with. Primarily used with items and abilities.")]
        [SerializeField]
        private ItemTarget[] _itemTargets;

        [Tooltip("A list of ability targets this verb can interact with. Primarily used with items.")]
        [SerializeField]
        private AbilityTarget[] _abilityTargets;

        [SerializeField]
        private HeroTarget[] _heroTargets;

        /// <summary>
        /// Runs at the end of Target whenever no branch returned early. That happens with no
        /// matching entry for a slot, or for an Interactable with no entry whose conditions all
        /// hold while runDefaultInteractable is off.
        /// </summary>
        [Tooltip("If we're targeting something with this verb that isn't in the list, this is the default outcome.")]
        [SerializeField]
        private OutcomeSequence _defaultTargetFail;

        /// <summary>
        /// Engage increments this once when it runs the verb's own outcome. Target increments it
        /// once per handled interactable entry, even when only imported content plays, but item and
        /// ability targets never touch it.
        /// </summary>
        [Tooltip("A counter that tracks how many times this verb has been successfully used on any target.")]
        [DontAllowSceneObject]
        [SerializeField] private CounterData _targetCounter;

        [Tooltip("The outcome this verb generates.")]
        [Header("Outcome")]
        [SerializeField] private OutcomeSequence _outcome;

        //Override messagel
        public InteractionMessageData interactionMessage;

        /// <summary>
        /// The outcome sequence most recently run by Target, including the default interactable and
        /// fail outcomes. IsInteractionRunning polls it, and it is only ever reassigned, never
        /// reset to null.
        /// </summary>
        private OutcomeSequence _lastTargetOutcome;

        /// <summary>
        /// Conversation id of the last imported conversation Target showed. IsInteractionRunning
        /// compares it with the HUD's active conversation.
        /// </summary>
        private ConversationId _lastConvoId;

        /// <summary> Events acceesed through the inspector. Unused.</summary>
        [Serializable]
        public class VerbEvent : UnityEngine.Events.UnityEvent
        {
        }

        public bool HasCloseupOutcome { get { return Outcome.HasCloseupOutcome(); } }
        public bool HasExitOutcome { get 
            {
                if (_ignoreExitOutcomeForCursor)
                {
                    return false;
                } else
                {
                    return Outcome.HasExitOutcome();
                }
            } 
        }
        /// <summary> Empty constructor, not used?</summary>
        public Verb()
        {
        }

        /// <summary> Named constructor, not sure if it's used</summary>
        public Verb(string name)
        {
            _name = name;
        }

        /// <summary> Removes a target</summary>
        private void RemoveTargetInteraction(int targetInteractionIndex)
        {
            // Shifts every element after the index down by one over the removed slot, then shrinks
            // the array by one. Example: length 4 and index 1 copies elements 2..3 into 1..2, then
            // resizes to 3. The index must lie within 0..Length-1, or Array.Copy throws.
            Array.Copy(_interactableTargets, targetInteractionIndex + 1, _interactableTargets, targetInteractionIndex, _interactableTargets.Length - (targetInteractionIndex + 1));
            Array.Resize<InteractableTarget>(ref _interactableTargets, _interactableTargets.Length - 1);
        }

        /// <summary> finds a target in the list of targets</summary>
        private int FindTargetInteraction(InteractableTarget targetInteraction)
        {
            // Linear search comparing TargetId with ==. It returns the first matching index, or -1
            // when there is none.
            for (int i = 0; i < _interactableTargets.Length; i++)
            {
                if (_interactableTargets[i].TargetId == targetInteraction.TargetId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary> Finds a target in the list of targets based on a target id.</summary>
        private int FindTargetInteraction(TargetId targetId)
        {
            // Same search keyed on a bare TargetId. GetInteractableTarget(TargetId) relies on the
            // -1 result to choose the default.
            for (int i = 0; i < _interactableTargets.Length; i++)
            {
                if (_interactableTargets[i].TargetId == targetId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary> Finds an item in the list of targets.</summary>
        private int FindTargetInteraction(ItemTarget itemTarget)
        {
            // Matches on the item's DisplayName, not the item reference, so two distinct items
            // sharing a display name resolve to the same entry.
            for (int i = 0; i < _itemTargets.Length; i++)
            {
                if (_itemTargets[i].Item.DisplayName == itemTarget.Item.DisplayName)
                {
                    return i;
                }
            }
            return -1;
        }

        //Used for equality checking in editor
        public bool HasCondition(Condition containsCondition)
        {
            //containsCondition is null, so check if this verb has no conditions
            if (containsCondition == null)
            {
                // A null argument counts as found only when both condition arrays are null or
                // empty. Otherwise the searches below still run and compare each entry against
                // null.
                if (_visibilityConditions == null || _visibilityConditions.Length == 0)
                {
                    if (_activationConditions == null || _activationConditions.Length == 0)
                    {
                        return true;
                    }
                }
            }
            if (_visibilityConditions != null)
            {
                //Check visibility conditions first
                foreach (Condition c in _visibilityConditions)
                {
                    if (c.Equals(containsCondition))
                    {
                        return true;
                    }
                }
            }
            if (_activationConditions != null)
            {
                //Then check activation conditions
                foreach (Condition c in _activationConditions)
                {
                    if (c.Equals(containsCondition))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary> The interactable with the active verb.</summary>
        public static Interactable ActiveInteractable
        {
            // Shared by every Verb instance. Only Engage sets it, when it runs an outcome
            // directly, and clearActive resets it. It holds the Interactable component on the
            // engaged object, so it is null when that object has none.
            get; private set;
        }
        /// <summary> The active verb.</summary>
        public static Verb ActiveVerb
        {
            get; private set;
        }
        /// <summary> Do we really need these functions?</summary>
        public static void clearActive()
        {
            ActiveInteractable = null;
            ActiveVerb = null;
        }

        /// <summary> Used when engaging this verb on an interactable. This is clicking on the interactable without targeting.</summary>
        public void Engage(AbstractInteractable thing)
        {
            //Check if the activation conditions are met
            foreach (Condition cond in _activationConditions)
            {
                // One unsatisfied activation condition aborts silently: no outcome runs, no fail
                // outcome plays and no state changes.
                if (!cond.IsSatisfied)
                {
                    //do nothing if conditions are not satisfied
                    return;
                }
            }
            //The nothing has the verb, so run the outcome.
            //Go into targeting mode if I have any targets.
            if (_interactableTargets.Length != 0 || _itemTargets.Length != 0)
            {
                // Ability targets are not counted in this test, so a verb with only ability
                // targets runs its own outcome directly. In targeting mode the outcome does not
                // run now, and the active statics and counter are left untouched.
                SceneManager.instance.EnterTargetingMode(this);
            }
            else
            {
                //If we have no targets, then run the active outcome.
                ActiveInteractable = thing.gameObject.GetComponent<Interactable>();
                // Both statics are assigned before the sequence starts, so they hold this verb and
                // object while it runs.
                ActiveVerb = this;
                if (_targetCounter != null)
                {
                    _targetCounter.Increment();
                }
                // LastTargetId is recorded only for full Interactable objects, and only when a
                // SceneManager instance exists.
                if ((thing is Interactable) && SceneManager.instance != null)
                {
                    Interactable interactable = thing as Interactable;
                    SceneManager.instance.LastTargetId = interactable.TargetId;
                }
                _outcome.RunSequence();
            }
        }

        /// <summary> Gets the respons for a particular interactable target. Called whenever you click on a target.</summary>
        public InteractableTarget GetInteractableTarget(AbstractInteractable interactable)
        {
            // Only Interactable objects can match, so inventory and ability slots return null
            // without the default being considered. A null TargetId or a null target list skips
            // the search but still allows the default entry, which is returned without its own
            // TargetId being checked.
            if (interactable is Interactable)
            {
                TargetId targetId = (interactable as Interactable).TargetId;
                if (targetId != null && _interactableTargets != null)
                {
                    foreach (InteractableTarget currentTarget in _interactableTargets)
                    {
                        if (currentTarget.TargetId == targetId)
                        {
                            return currentTarget;
                        }
                    }
                }
                if (runDefaultInteractable)
                {
                    return _defaultInteractableOutcome;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the overload above, keyed directly on a TargetId through
        /// FindTargetInteraction, with the same runDefaultInteractable fallback.
        /// </summary>
        public InteractableTarget GetInteractableTarget(TargetId targetId)
        {
            int targetIndex = FindTargetInteraction(targetId);

            if (targetIndex != -1)
            {
                return _interactableTargets[targetIndex];
            }
            else if (runDefaultInteractable)
            {
                return _defaultInteractableOutcome;
            }
            return null;
        }

        /// <summary> Give a specific item, get the associated response. We don't really use this.</summary>
        public ItemTarget GetItemTarget(AbstractInteractable interactable)
        {
            // Compares ItemData by reference, unlike the DisplayName match in
            // FindTargetInteraction(ItemTarget). Null entries in the list are skipped.
            if (interactable is InventorySlot)
            {
                ItemData item = (interactable as InventorySlot).Item;
                foreach (ItemTarget itemTarget in _itemTargets)
                {
                    if (itemTarget != null && item == itemTarget.Item)
                    {
                        return itemTarget;
                    }
                }
            }
            return null;
        }

        /// <summary> Give a specific ability, get the associated response.</summary>
        public AbilityTarget GetAbilityTarget(AbstractInteractable interactable)
        {
            // Compares the slot's AbilityData with each entry by reference and returns the first
            // match.
            if (interactable is AbilitySlot)
            {
                AbilityData ability = (interactable as AbilitySlot).Ability;
                foreach (AbilityTarget abilityTarget in _abilityTargets)
                {
                    if (ability == abilityTarget.Ability)
                    {
                        return abilityTarget;
                    }
                }
            }
            return null;
        }

        /// <summary> Determine if I have a target that is the right type</summary>
        public bool HasTarget(AbstractInteractable interactable)
        {
            // Short-circuits on the first lookup that succeeds. A true result can come from the
            // default interactable entry alone when runDefaultInteractable is set, even though no
            // entry names this object.
            return (GetInteractableTarget(interactable) != null || GetItemTarget(interactable) != null || GetAbilityTarget(interactable) != null);
        }

        /// <summary> Do action on a specific target</summary>
        public void Target(AbstractInteractable interactable)
        {
            // LastTargetId is cleared first and set again only when an interactable entry handles
            // the click. The default, slot and fail paths therefore leave it null.
            SceneManager.instance.LastTargetId = null;
            if (interactable is Interactable)
            { //setting interactable to be active and run active verb
                TargetId targetId = (interactable as Interactable).TargetId;
                if (targetId != null)
                {
                    foreach (InteractableTarget currentTarget in _interactableTargets)
                    {
                        if (currentTarget.TargetId == targetId)
                        {
                            //Check if the target conditions are met.
                            //Note that this only checks target response conditions, NOT the verb's activation conditions
                            bool conditionsFailed = false;
                            // Every condition is evaluated even after one fails. A failing entry
                            // is skipped with continue, so a later entry with the same TargetId
                            // can still handle the click.
                            foreach (Condition cond in currentTarget.Conditions)
                            {
                                if (!cond.IsSatisfied)
                                {
                                    //skip this target if conditions are not satisfied
                                    conditionsFailed = true;
                                }
                            }
                            if (conditionsFailed)
                            {
                                continue;
                            }

                            // The authored outcome is used only if WillActivate reports it would
                            // run. Otherwise the imported message, conversation and animation are
                            // used instead.
                            bool ranOutcome = false;
                            //Check if we have an outcome for this target...
                            if (currentTarget.Outcome != null && currentTarget.Outcome.WillActivate())
                            {
                                currentTarget.Outcome.RunSequence();
                                _lastTargetOutcome = currentTarget.Outcome;
                                ranOutcome = true;
                            }

                            if(_targetCounter != null)
                            {
                                _targetCounter.Increment();
                            }

                            //Else check if we have an imported outcome..
                            if (!ranOutcome)
                            {
                                // A non-empty imported message takes priority over an imported
                                // conversation. The one-shot animation plays with either of them,
                                // or alone when both are absent.
                                if (currentTarget.ImportedInteractMessage != null && currentTarget.ImportedInteractMessage.Length > 0)
                                {
                                    string[] parsedMessages = GameManager.instance.ParseSpecialCharacters(currentTarget.ImportedInteractMessage);
                                    // If parsing yields null or nothing, no message is queued, but
                                    // the entry still counts as handled and the method returns.
                                    if (parsedMessages != null && parsedMessages.Length > 0)
                                    {
                                        GameManager.instance.QueueMessages(parsedMessages, null);
                                    }
                                }
                                else if (currentTarget.ImportedInteractConversation != null)
                                {
                                    GameManager.instance.Hud.ShowConversation(currentTarget.ImportedInteractConversation);
                                    _lastConvoId = currentTarget.ImportedInteractConversation.ConvoId;
                                }
                                if (currentTarget.ImportedAnimOneShot != OneShotAnimation.Id.None)
                                {
                                    GameManager.instance.PlayOneShotAnimation(currentTarget.ImportedAnimOneShot);
                                }
                            }
                            SceneManager.instance.LastTargetId = targetId;
                            return;
                        }
                    }
                }
                // Reached when no entry matched or every matching entry failed its conditions. The
                // default entry's own conditions are not checked, and neither the counter nor
                // LastTargetId is updated.
                if (runDefaultInteractable)
                {
                    _defaultInteractableOutcome.Outcome.RunSequence();
                    _lastTargetOutcome = _defaultInteractableOutcome.Outcome;
                    return;
                }
            }
            else if (interactable is InventorySlot)
            { //setting item n stuff
                // An empty slot returns at once without running the fail outcome.
                ItemData item = (interactable as InventorySlot).Item;
                if (item == null) { return; }
                foreach (ItemTarget itemTarget in _itemTargets)
                {
                    // Unlike the interactable branch, the first matching item ends the search.
                    // Failing conditions return without trying other entries and without the fail
                    // outcome.
                    if (item == itemTarget.Item)
                    {
                        //Check if the target conditions are met.
                        //Note that this only checks target response conditions, NOT the verb's activation conditions
                        foreach (Condition cond in itemTarget.Conditions)
                        {
                            if (!cond.IsSatisfied)
                            {
                                //do nothing if conditions are not satisfied
                                return;
                            }
                        }

                        // Same order as the interactable branch, outcome first and imported
                        // content as the fallback. Here the target counter is not incremented and
                        // LastTargetId stays null.
                        bool ranOutcome = false;
                        //Check if we have an outcome for this target...
                        if (itemTarget.Outcome != null && itemTarget.Outcome.WillActivate())
                        {
                            itemTarget.Outcome.RunSequence();
                            _lastTargetOutcome = itemTarget.Outcome;
                            ranOutcome = true;
                        }
                        //Else check if we have an imported outcome..
                        if (!ranOutcome)
                        {
                            if (itemTarget.ImportedInteractMessage != null && itemTarget.ImportedInteractMessage.Length > 0)
                            {
                                string[] parsedMessages = GameManager.instance.ParseSpecialCharacters(itemTarget.ImportedInteractMessage);
                                if (parsedMessages != null && parsedMessages.Length > 0)
                                {
                                    GameManager.instance.QueueMessages(parsedMessages, null);
                                }
                            }
                            else if (itemTarget.ImportedInteractConversation != null)
                            {
                                GameManager.instance.Hud.ShowConversation(itemTarget.ImportedInteractConversation);
                                _lastConvoId = itemTarget.ImportedInteractConversation.ConvoId;
                            }
                            if (itemTarget.ImportedAnimOneShot != OneShotAnimation.Id.None)
                            {
                                GameManager.instance.PlayOneShotAnimation(itemTarget.ImportedAnimOneShot);
                            }
                        }
                        return;
                    }
                }
            }
            else
            { //setting ability and stuff
                // Everything that is not an Interactable or an InventorySlot reaches this branch
                // as an ability slot. Matching follows the same first-match and early-return rules
                // as items.
                AbilityData ability = (interactable as AbilitySlot).Ability;
                if (ability == null) { return; }
                foreach (AbilityTarget abilityTarget in _abilityTargets)
                {
                    if (ability == abilityTarget.Ability)
                    {
                        //Check if the target conditions are met.
                        //Note that this only checks target response conditions, NOT the verb's activation conditions
                        foreach (Condition cond in abilityTarget.Conditions)
                        {
                            if (!cond.IsSatisfied)
                            {
                                //do nothing if conditions are not satisfied
                                return;
                            }
                        }

                        bool ranOutcome = false;
                        //Check if we have an outcome for this target...
                        if (abilityTarget.Outcome != null && abilityTarget.Outcome.WillActivate())
                        {
                            abilityTarget.Outcome.RunSequence();
                            _lastTargetOutcome = abilityTarget.Outcome;
                            ranOutcome = true;
                        }
                        //Else check if we have an imported outcome..
                        if (!ranOutcome)
                        {
                            if (abilityTarget.ImportedInteractMessage != null && abilityTarget.ImportedInteractMessage.Length > 0)
                            {
                                string[] parsedMessages = GameManager.instance.ParseSpecialCharacters(abilityTarget.ImportedInteractMessage);
                                if (parsedMessages != null && parsedMessages.Length > 0)
                                {
                                    GameManager.instance.QueueMessages(parsedMessages, null);
                                }
                            }
                            else if (abilityTarget.ImportedInteractConversation != null)
                            {
                                GameManager.instance.Hud.ShowConversation(abilityTarget.ImportedInteractConversation);
                                _lastConvoId = abilityTarget.ImportedInteractConversation.ConvoId;
                            }
                            if (abilityTarget.ImportedAnimOneShot != OneShotAnimation.Id.None)
                            {
                                GameManager.instance.PlayOneShotAnimation(abilityTarget.ImportedAnimOneShot);
                            }
                        }
                        return;
                    }
                }
            }
            // Stored as the last target outcome, so IsInteractionRunning also waits on the fail
            // sequence.
            _defaultTargetFail.RunSequence();
            _lastTargetOutcome = _defaultTargetFail;
        }

        /// <summary>
        /// Uses the same matching rule as Target: the first entry with this TargetId whose
        /// conditions all hold supplies the highlight sprite and hotspot. With no such entry, or
        /// for a non-Interactable, the outputs stay null and Vector2.zero, and the default entry is
        /// not consulted.
        /// </summary>
        public void GetHighlightCursorOverride(AbstractInteractable interactable, out Sprite cursorOverride, out Vector2 cursorHotspot)
        {
            cursorOverride = null;
            cursorHotspot = Vector2.zero;
            if (interactable is Interactable)
            {
                TargetId targetId = (interactable as Interactable).TargetId;
                if (targetId != null)
                {
                    foreach (InteractableTarget currentTarget in _interactableTargets)
                    {
                        if (currentTarget.TargetId == targetId)
                        {
                            //Check if the target conditions are met.
                            //Note that this only checks target response conditions, NOT the verb's activation conditions
                            bool conditionsFailed = false;
                            foreach (Condition cond in currentTarget.Conditions)
                            {
                                if (!cond.IsSatisfied)
                                {
                                    //skip this target if conditions are not satisfied
                                    conditionsFailed = true;
                                }
                            }
                            if (conditionsFailed)
                            {
                                continue;
                            }

                            cursorOverride = currentTarget.CursorHighlightOverride;
                            cursorHotspot = currentTarget.CursorHighlightHotspot;

                            return;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Only an Interactable with a resolved entry, including the default one, can require an
        /// approach, and that entry's conditions are not checked. With exclusive-or, verb true with
        /// override false gives true, verb true with override true gives false, and verb false with
        /// override true gives true.
        /// </summary>
        public bool ShouldApproachTarget(AbstractInteractable thing)
        {
            if (thing is Interactable)
            {
                InteractableTarget target = GetInteractableTarget(thing);
                if (target != null)
                {
                    return MustApproach ^ target.MustApproachOverride;
                }
            }
            return false;
        }

        /// <summary>
        /// Busy in any of three cases. The verb's own outcome is running, the last sequence Target
        /// ran is still running, or the HUD's active conversation carries the id stored from the
        /// last imported conversation.
        /// </summary>
        public bool IsInteractionRunning()
        {
            if (Outcome.IsSequenceRunning())
            {
                return true;
            }
            if(_lastTargetOutcome != null && _lastTargetOutcome.IsSequenceRunning())
            {
                return true;
            }
            if (GameManager.instance.Hud.IsConversationActive() && GameManager.instance.Hud.GetActiveConversation() != null && GameManager.instance.Hud.GetActiveConversation().ConvoId == _lastConvoId)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
