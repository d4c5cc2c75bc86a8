/*
 * Drives a non-player character's animation and interaction behaviour on top of the shared
 * Character base. Init caches the brain Animator and ConversationSpeaker, scans the override
 * animator to find which talk clips exist, and subscribes to conversation start and end events on
 * both the HUD and its Chittr conversation manager. Shutdown removes those subscriptions so a
 * later Init can register them again. Each frame, UpdateCharacter toggles the walk bool, resumes
 * talking that walking interrupted, restores facing after an interaction ends and fires random
 * idle-interrupt one-shots. Facing changes flip the sprite, mirror the interaction point across
 * its parent and keep the interactable's facing override opposite to the NPC.
 */
using System; // System.Array
using System.Collections.Generic; // Need this to use List<>
using UnityEngine;
using PathologicalGames;


namespace AdventureCore {

    /// <summary>
    /// The _hasTalk flags and the HasIntro animator bools are only ever set to true in this class,
    /// by SetupNPCOverrideAnimator, so running the scan again can only add clips.
    /// </summary>
    public class NPC : Character {

        public bool RegisterWithNPCManager = true;
        public NPCId Id;
        /// <summary>
        /// Mirrors the GameObject's active state: SetNPCVisible writes it and UpdateNPCVisibility
        /// applies it with SetActive.
        /// </summary>
        private bool _isVisible = true;


        /// Allow switching facing when interacting.
        public bool AllowFacingChangeOnInteract = false;
        /// <summary>
        /// When set, TurnToFace records the pending verb so that UpdateCharacter can flip the NPC
        /// back once that verb's interaction stops running.
        /// </summary>
        public bool RestoreFacingAfterInteract = false;
        /// <summary>
        /// When set, UpdateInteractableFacing leaves CharInteractable.InteractionFacingOverride
        /// untouched, so facing changes no longer retarget it.
        /// </summary>
        public bool BlockFacingOverrideChanges = false;


        public Vector3 ConvoZoomOffset = Vector3.zero;


        // animation 
        [Header("Animation")]
        // Toggle with the inspector variables for using the idle interrup one shot animation.
        public bool UseOneShotOneAsIdleInterrupt = false;
        /// <summary>
        /// Stops StopSpeakingAnim from firing the TalkDone trigger; _isSpeaking is still cleared.
        /// </summary>
        public bool BlockTalkDoneTriggers = false;
        /// <summary>
        /// Range in seconds (x is the minimum, y the maximum) from which each idle-interrupt delay
        /// is drawn; with the default 5 to 10, a one-shot fires after 5 to 10 seconds of continuous
        /// idle.
        /// </summary>
        public Vector2 IdleInterruptTimeRange = new Vector2(5.0f, 10.0f);

        /// <summary>
        /// Switches the walk parameter from Walk to Moving and turns on the MoveDirection and
        /// Facing integer parameters.
        /// </summary>
        public bool UseHeroAnimator = false;

        /// <summary>
        /// True while this class holds the walk bool on, so the stationary branch clears only a
        /// bool that it set itself.
        /// </summary>
        private bool _walkBoolSet = false;

       
        /// <summary>
        /// Seconds accumulated in the idle state; reset whenever _IdleActive is false.
        /// </summary>
        private float _idleInterruptTimer = 0.0f;
        /// <summary>
        /// Randomly drawn threshold for the timer; zero means none has been drawn yet, so a new one
        /// is picked on the next idle frame.
        /// </summary>
        private float _idleInterruptTriggerTime = 0.0f;

        /// <summary>
        /// One flag per talk loop clip found in the override controller; PlaySpeakingAnim only
        /// fires a TalkOne to TalkNine trigger whose flag is set.
        /// </summary>
        private bool _hasTalkOne = false;
        private bool _hasTalkTwo = false;
        private bool _hasTalkThree = false;
        private bool _hasTalkFour = false;
        private bool _hasTalkFive = false;
        private bool _hasTalkSix = false;
        private bool _hasTalkSeven = false;
        private bool _hasTalkEight = false;
        private bool _hasTalkNine = false;

        /// <summary>
        /// Set when walking starts during speech, or speech starts during walking, so the talk
        /// animation is replayed with the last emotion once the NPC stops.
        /// </summary>
        bool _walkInterruptedTalk = false;

        /// <summary>
        /// When a goal sequence is present, the brain Animator is disabled; see SetNPCGoalSequence.
        /// </summary>
        private NPCGoalSequence _activeGoalSequence;
        private Animator _brainAnimator;

        private ConversationSpeaker _convoSpeaker;
        /// <summary>
        /// Verb captured by TurnToFace; when it finishes, UpdateCharacter restores facing. Null
        /// when no restore is pending.
        /// </summary>
        Verb _activeInteractVerb = null;

        /// <summary>
        /// True while the brain Animator is paused by StopMovement or by a conversation; it
        /// prevents a second Abort and lets OnConversationEnd unpause only a pause made here.
        /// </summary>
        bool _brainAnimatorDisabledForInteraction = false;

        //NOTE:
        //  It looks like Interact() gets called twice for characters on the first scene load, resulting
        //  in Init() also being called twice. I'm not sure why this is happening or how it's possible - the
        //  scene is already loaded by the time this is getting called so it should only happen once anyways...
        bool _initCalled = false;
        /// <summary>
        /// Stops the four event subscriptions from being added twice; Shutdown clears it after
        /// removing them.
        /// </summary>
        bool _convoCallbacksRegistered = false;

        public override CharacterType GetCharacterType() {
            return CharacterType.NPC;
        }

        /// <summary>
        /// This function must be called when a character is ready to be used after the scene has loaded.
        /// Normally called by the Verb of an interactable at the end of the Interact verb chain.
        /// </summary>
        public override void Init() {
            // Makes repeated Init calls do nothing until Shutdown resets the flag.
            if (_initCalled) return;
            _initCalled = true;

            _brainAnimator = GetComponent<Animator>();
            _convoSpeaker = GetComponent<ConversationSpeaker>();

            // Copies the current scene's floor markers, scale object and perspective map into the
            // Character base.
            SetFloorMarkers(SceneManager.instance._leftMarker, SceneManager.instance._rearMarker,
                SceneManager.instance._frontMarker, SceneManager.instance.ThreePointScaleObject,
                SceneManager.instance._perspectiveMap);

            // Sets the interactable's facing override from the current facing before anything else
            // changes it.
            if (CharInteractable != null) {
                UpdateInteractableFacing();
            }

            // Must run before any PlaySpeakingAnim call, because the talk flags it sets decide
            // which triggers fire.
            SetupNPCOverrideAnimator();

            _walkInterruptedTalk = false;

            if(_convoCallbacksRegistered == false) {
                _convoCallbacksRegistered = true;
                // The same two handlers serve both the HUD conversation system and the Chittr
                // conversation manager; OnConversationStart checks the active conversation of
                // each.
                GameManager.instance.Hud.OnConversationStart += OnConversationStart;
                GameManager.instance.Hud.OnConversationEnd += OnConversationEnd;

                //also register w/ chittr specific conversations
                GameManager.instance.Hud.ChittrHandle.ChittrConvoManager.OnConversationStart += OnConversationStart;
                GameManager.instance.Hud.ChittrHandle.ChittrConvoManager.OnConversationEnd += OnConversationEnd;
            }
        }

        /// <summary>
        /// Called when scene is unloaded.
        /// </summary>
        public override void Shutdown() {
            // Clearing the init flag lets the next Init rerun setup; the talk flags stay set.
            _initCalled = false;
            // Removes exactly the handlers that Init added, so HUD and Chittr events stop reaching
            // this NPC.
            if (_convoCallbacksRegistered) {
                _convoCallbacksRegistered = false;
                GameManager.instance.Hud.OnConversationStart -= OnConversationStart;
                GameManager.instance.Hud.OnConversationEnd -= OnConversationEnd;

                GameManager.instance.Hud.ChittrHandle.ChittrConvoManager.OnConversationStart -= OnConversationStart;
                GameManager.instance.Hud.ChittrHandle.ChittrConvoManager.OnConversationEnd -= OnConversationEnd;
            }
        }

        /// <summary>
        /// Main character update mechanism.
        /// </summary>
        public override void UpdateCharacter() {

            // Once the verb captured by TurnToFace stops running, the NPC flips to the opposite
            // side. This undoes the single flip that TurnToFace made.
            if (RestoreFacingAfterInteract && _activeInteractVerb != null) {
                if (_activeInteractVerb.IsInteractionRunning() == false) {
                    if(GetFacing() == Facing.Left) {
                        SwitchFacing(Facing.Right);
                    }
                    else {
                        SwitchFacing(Facing.Left);
                    }

                    _activeInteractVerb = null;
                }
            }

            // The walk parameter name depends on the animator layout: Walk for NPC controllers,
            // Moving when UseHeroAnimator is set.
            string _walkString = "Walk";
            if (UseHeroAnimator) {
                _walkString = "Moving";
            }

            //Walk / move state
            if (IsMoving()) {
                // The bool is set only on the first moving frame, while it is still false; a talk
                // already playing is marked as interrupted so that it resumes later.
                if (Animator && !Animator.GetBool(_walkString)) {
                    if (IsSpeaking()) {
                        _walkInterruptedTalk = true;
                    }

                    Animator.SetBool(_walkString, true);
                    _walkBoolSet = true;
                }
            }
            else {
                // _walkBoolSet makes sure the bool is cleared once, on the first stationary frame
                // after moving.
                if (_walkBoolSet) {
                    Animator.SetBool(_walkString, false);
                    _walkBoolSet = false;

                    // Replays the emotion that was playing; for example, index 2 resumes TalkThree
                    // if that clip exists.
                    if (_walkInterruptedTalk) {
                        PlaySpeakingAnim(GetLastEmotionIndex());
                    }
                }
            }

            if (UseOneShotOneAsIdleInterrupt) {

                //check timer for oneShotOne IdleInterrupt timer
                if (Animator.GetBool("_IdleActive") == true) {
                    //generate trigger time if there is none;
                    if (_idleInterruptTriggerTime == 0.0f) {
                        // Drawn once per idle spell from IdleInterruptTimeRange, for example 7.3
                        // with the default range of 5 to 10.
                        _idleInterruptTriggerTime = UnityEngine.Random.Range(IdleInterruptTimeRange.x, IdleInterruptTimeRange.y);
                    }

                    _idleInterruptTimer += Time.deltaTime;

                    // Example: the timer reaches 7.0 against a threshold of 6.8, so OneshotOne
                    // fires. The threshold resets to 0 but the timer keeps 7.0, so the next frame
                    // draws a new threshold and fires again if it is 7.0 or less. The timer resets
                    // only when _IdleActive goes false.
                    if (_idleInterruptTimer >= _idleInterruptTriggerTime) {
                        Animator.SetTrigger("OneshotOne");

                        //reset and go until idle state is not active is picked up
                        _idleInterruptTriggerTime = 0.0f;
                    }
                }
                else {
                    // Leaving idle clears both values, so the next idle spell starts from zero
                    // with a fresh threshold.
                    _idleInterruptTimer = 0.0f; //reset timer
                    _idleInterruptTriggerTime = 0.0f; //disallow the trigger until timer starts back up
                }
            }
        }

        /// <summary>
        /// Only hero-style animators have the MoveDirection parameter; _moveDir is passed as its
        /// integer enum value.
        /// </summary>
        protected override void OnMoveDirChange() {

            if(UseHeroAnimator)
            {
                Animator.SetInteger("MoveDirection", (int)_moveDir);
            }            
        }

        /// <summary>
        /// Callback for <see cref="Character.SwitchFacing(Facing)"/>
        /// For NPCs, this callback handles flipping their corresponding sprites.
        /// </summary>
        protected override void OnFacingChange() {
            
            SpriteRenderer sprite = SpriteTransform.GetComponent<SpriteRenderer>();
            // Records whether flipX actually changed, so a repeated call with the same facing does
            // not mirror the interaction point a second time.
            bool swappedPosition = false;

            //Draw sprite based on which direction it is facing
            if (sprite) {
                // flipX is chosen so the art faces _faceDirection. Art drawn facing Left is
                // flipped for Right, and any other art is flipped for Left. Example: with
                // SpriteArtSourceFacing Right, turning Left sets flipX to true.
                if (_faceDirection == Facing.Left) {
                    if (SpriteArtSourceFacing != Facing.Left) {
                        if (sprite.flipX == false) {
                            swappedPosition = true;
                            sprite.flipX = true;
                        }
                    }
                    else {
                        if (sprite.flipX == true) {
                            swappedPosition = true;
                            sprite.flipX = false;
                        }
                    }
                }
                else if (_faceDirection == Facing.Right) {
                    if (SpriteArtSourceFacing != Facing.Left) {
                        if (sprite.flipX == true) {
                            swappedPosition = true;
                            sprite.flipX = false;
                        }
                    }
                    else {
                        if (sprite.flipX == false) {
                            swappedPosition = true;
                            sprite.flipX = true;
                        }
                    }
                }
            }

            // When the sprite really flipped, the interaction point is mirrored to the other side
            // of the NPC; then the interactable's facing override is refreshed.
            if(CharInteractable != null) {
                if (swappedPosition) {
                    SwapToAlternateInteractPos();
                }

                UpdateInteractableFacing();
            }

            // Facing is passed as its integer enum value.
            if (UseHeroAnimator) {
                Animator.SetInteger("Facing", (int)_faceDirection);
            }
        }

        public override void PlaySpeakingAnim(int aEmotionIndex) {
            // An emotion index of -5 stops speaking instead of starting a clip.
            if (aEmotionIndex == -5) {
                StopSpeakingAnim();
                return;
            }

            // When the animator's BlockTalk bool is set, speaking is stopped, which fires TalkDone
            // unless it is blocked, and nothing new starts.
            if (Animator.GetBool("BlockTalk") == true) {
                //Clear the trigger so it can't fire off later
                StopSpeakingAnim();
                return;
            }

            // Clears any pending TalkDone so it cannot end the talk clip that is about to start.
            Animator.ResetTrigger("TalkDone");

            // Speaking state and emotion are recorded before the walk check, so a talk requested
            // during a walk is replayed by UpdateCharacter when the NPC stops.
            _isSpeaking = true;
            _lastEmotionIndex = aEmotionIndex;

            if (Animator.GetBool(UseHeroAnimator ? "Moving" : "Walk")) {
                _walkInterruptedTalk = true;
                return;
            }

            // Direct mapping: emotion index 0 to 8 fires TalkOne to TalkNine, but only if that
            // loop clip exists. Otherwise control falls through to the fallbacks below.
            if (aEmotionIndex == 0 && _hasTalkOne) {
                Animator.SetTrigger("TalkOne");
                return;
            }
            else if (aEmotionIndex == 1 && _hasTalkTwo) {
                Animator.SetTrigger("TalkTwo");
                return;
            }
            else if (aEmotionIndex == 2 && _hasTalkThree) {
                Animator.SetTrigger("TalkThree");
                return;
            }
            else if (aEmotionIndex == 3 && _hasTalkFour) {
                Animator.SetTrigger("TalkFour");
                return;
            }
            else if (aEmotionIndex == 4 && _hasTalkFive) {
                Animator.SetTrigger("TalkFive");
                return;
            }
            else if (aEmotionIndex == 5 && _hasTalkSix) {
                Animator.SetTrigger("TalkSix");
                return;
            }
            else if (aEmotionIndex == 6 && _hasTalkSeven) {
                Animator.SetTrigger("TalkSeven");
                return;
            }
            else if (aEmotionIndex == 7 && _hasTalkEight) {
                Animator.SetTrigger("TalkEight");
                return;
            }
            else if (aEmotionIndex == 8 && _hasTalkNine) {
                Animator.SetTrigger("TalkNine");
                return;
            }

            //Old wraparound method
            if (_debugEmotions) {
                // Cycling mode builds the list of available clip numbers (1 to 9) and steps
                // _lastEmotionIndex through it as a list position. Example: clips One, Three and
                // Five give [1, 3, 5]. Index 1 (no TalkTwo) becomes position 2 and fires TalkFive.
                // Index 6 becomes 7, wraps to 0 and fires TalkOne.
                List<int> validOptions = new List<int>();
                if (_hasTalkOne) { validOptions.Add(1); }
                if (_hasTalkTwo) { validOptions.Add(2); }
                if (_hasTalkThree) { validOptions.Add(3); }
                if (_hasTalkFour) { validOptions.Add(4); }
                if (_hasTalkFive) { validOptions.Add(5); }
                if (_hasTalkSix) { validOptions.Add(6); }
                if (_hasTalkSeven) { validOptions.Add(7); }
                if (_hasTalkEight) { validOptions.Add(8); }
                if (_hasTalkNine) { validOptions.Add(9); }

                if (validOptions.Count > 0) {
                    _lastEmotionIndex++;
                    if (_lastEmotionIndex >= validOptions.Count) _lastEmotionIndex = 0;
                    if (validOptions[_lastEmotionIndex] == 1) {
                        Animator.SetTrigger("TalkOne");
                        return;
                    }
                    else if (validOptions[_lastEmotionIndex] == 2) {
                        Animator.SetTrigger("TalkTwo");
                        return;
                    }
                    else if (validOptions[_lastEmotionIndex] == 3) {
                        Animator.SetTrigger("TalkThree");
                        return;
                    }
                    else {
                        // Clip numbers 4 to 9 index the name array at the value minus 4; for
                        // example, 6 gives Six.
                        Animator.SetTrigger("Talk" + new[] { "Four", "Five", "Six", "Seven", "Eight", "Nine" }[validOptions[_lastEmotionIndex] - 4]);
                        return;
                    }
                }
            }
            else {
                // Otherwise the first available clip in One-to-Nine order is used. With no talk
                // clips at all, no trigger fires, but _isSpeaking stays true.
                if (_hasTalkOne) {
                    Animator.SetTrigger("TalkOne");
                    return;
                }
                else if (_hasTalkTwo) {
                    Animator.SetTrigger("TalkTwo");
                    return;
                }
                else if (_hasTalkThree) {
                    Animator.SetTrigger("TalkThree");
                    return;
                }
                else if (_hasTalkFour) {
                    Animator.SetTrigger("TalkFour");
                    return;
                }
                else if (_hasTalkFive) {
                    Animator.SetTrigger("TalkFive");
                    return;
                }
                else if (_hasTalkSix) {
                    Animator.SetTrigger("TalkSix");
                    return;
                }
                else if (_hasTalkSeven) {
                    Animator.SetTrigger("TalkSeven");
                    return;
                }
                else if (_hasTalkEight) {
                    Animator.SetTrigger("TalkEight");
                    return;
                }
                else if (_hasTalkNine) {
                    Animator.SetTrigger("TalkNine");
                    return;
                }
            }
        }

        /// <summary>
        /// Always clears the walk-interrupt flag, so a stop during walking prevents the talk from
        /// resuming. TalkDone fires only on a change from speaking to stopped.
        /// </summary>
        public override void StopSpeakingAnim() {
            _walkInterruptedTalk = false;
            if (_isSpeaking) {
                _isSpeaking = false;
                //make sure there is no talk done trigger
                if (BlockTalkDoneTriggers == false) {
                    Animator.SetTrigger("TalkDone");
                }
            }
        }

        /// <summary>Adjust Facing for the NPC depending on the player character's relative position. </summary>
        public void TurnToFace(Vector3 playerPos) {
            // The NPC turns only when the player is closer to the mirrored interaction point than
            // to the primary one and facing changes are allowed. Past these guards both branches
            // flip, so the facing always swaps.
            if (CheckAlternateInteractPos(playerPos) == false) {
                return;
            }

            if (AllowFacingChangeOnInteract == false) {
                return;
            }

            bool swappedFacing = false;

            if (GetFacing() == Facing.Left) {
                swappedFacing = true;
                SwitchFacing(Facing.Right);
            }
            else {
                swappedFacing = true;
                SwitchFacing(Facing.Left);
            }

            if (RestoreFacingAfterInteract && swappedFacing) {
                // Tracking the pending verb lets UpdateCharacter flip the NPC back after the verb
                // finishes.
                _activeInteractVerb = SceneManager.instance.PendingVerb;
            }
        }

        /// <summary>
        /// Chooses where the player should walk. Returns the NPC's own position when there is no
        /// interaction point, and the primary point when facing cannot change. Otherwise returns
        /// the mirrored point if it is on the PolyNav2D mesh and either the primary point is off
        /// the mesh or the mirrored one is closer to the player.
        /// </summary>
        public Vector3 GetBestInteractPos(Vector3 playerPos) {
            if (CharInteractable == null || CharInteractable.InteractionPosition == null) {
                return transform.position;
            }

            if (AllowFacingChangeOnInteract == false) {
                return CharInteractable.InteractionPosition.position;
            }

            if (PolyNav2D.current.PointIsValid(CharInteractable.InteractionPosition.position) == false
                && PolyNav2D.current.PointIsValid(GetAlternateInteractPos())) {
                    return GetAlternateInteractPos();
            }

            if (CheckAlternateInteractPos(playerPos) && PolyNav2D.current.PointIsValid(GetAlternateInteractPos())) {
                return GetAlternateInteractPos();
            }

            return CharInteractable.InteractionPosition.position;
        }

        public void SetNPCGoalSequence(NPCGoalSequence newSequence) {
            _activeGoalSequence = newSequence;

            if (_brainAnimator != null) {
                // The brain Animator runs only while no goal sequence is set, and passing null
                // re-enables it. This has no effect before Init caches the animator.
                _brainAnimator.enabled = (_activeGoalSequence ? false : true);
            }
        }

        public void SetNPCVisible(bool isVisible) {
            _isVisible = isVisible;
            UpdateNPCVisibility();
        }

        public bool IsVisible() {
            return _isVisible;
        }

        public void SetIsInteractable(bool isInteractable) {
            CharInteractable.enabled = isInteractable;
        }

        public bool IsInteractable() {
            return CharInteractable.enabled;
        }

        /// <summary>
        /// Override this to stop all movement (Shared with followers, use this for forcing a character to stop!).
        /// </summary>
        public override void StopMovement() {
            // After the base stop, the brain Animator gets an Abort trigger and is paused once;
            // OnConversationEnd is what unpauses it.
            base.StopMovement();

            //pause any movement and stop moving. The pause might not be needed anymore...
            if(_brainAnimator != null && _brainAnimatorDisabledForInteraction == false) {
                _brainAnimator.SetTrigger("Abort");
                _brainAnimator.SetBool("Pause", true);
                _brainAnimatorDisabledForInteraction = true;
            }
        }

        private void OnConversationStart() {
            // Pauses the brain only when this NPC's speaker id is in the active HUD conversation
            // or the active Chittr conversation.
            if(_brainAnimator != null && _brainAnimatorDisabledForInteraction == false) {

                Conversation currConvo = GameManager.instance.Hud.GetActiveConversation();
                if (currConvo != null && currConvo.IsSpeakerInConvo(_convoSpeaker.SpeakerId)) {
                    _brainAnimator.SetTrigger("Abort");
                    _brainAnimator.SetBool("Pause", true);
                    _brainAnimatorDisabledForInteraction = true;
                }

                //also check chittr speakers
                Conversation activeChittrConvo = GameManager.instance.Hud.ChittrHandle.ChittrConvoManager.GetActiveChittrConvo();
                if (activeChittrConvo != null && activeChittrConvo.IsSpeakerInConvo(_convoSpeaker.SpeakerId)) {
                    _brainAnimator.SetTrigger("Abort");
                    _brainAnimator.SetBool("Pause", true);
                    _brainAnimatorDisabledForInteraction = true;
                }
            }
        }

        private void OnConversationEnd() {
            // Any conversation end unpauses a brain paused here, including a pause made by
            // StopMovement.
            if(_brainAnimatorDisabledForInteraction == true) {
                _brainAnimator.SetBool("Pause", false);
                _brainAnimatorDisabledForInteraction = false;
            }
        }

        private void UpdateNPCVisibility() {
            if (_isVisible) {
                gameObject.SetActive(true);
            }
            else {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// True only when the player is strictly closer to the mirrored point. Squared distances
        /// give the same ordering without square roots, and a tie favours the primary point.
        /// </summary>
        private bool CheckAlternateInteractPos(Vector3 playerPos) {
            Vector3 AltInteractPos = GetAlternateInteractPos();

            float DistToPrimaryIntPos = (CharInteractable.InteractionPosition.position - playerPos).sqrMagnitude;
            float DistToAltIntPos = (AltInteractPos - playerPos).sqrMagnitude;

            if (DistToPrimaryIntPos > DistToAltIntPos) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The override is the opposite of the NPC's facing: an NPC facing Left gets an override of
        /// Right.
        /// </summary>
        private void UpdateInteractableFacing() {
            if (BlockFacingOverrideChanges == false) {
                if (_faceDirection == Facing.Left) {
                    CharInteractable.InteractionFacingOverride = Facing.Right;
                }
                else {
                    CharInteractable.InteractionFacingOverride = Facing.Left;
                }
            }
        }

        /// <summary>
        /// Mirrors the interaction point across the parent's local x axis and returns it in world
        /// space without moving it. For example, local (1.5, 0, 0) yields the world point of local
        /// (-1.5, 0, 0).
        /// </summary>
        private Vector3 GetAlternateInteractPos() {
            Vector3 localOffset = new Vector3(-CharInteractable.InteractionPosition.localPosition.x,
                CharInteractable.InteractionPosition.localPosition.y,
                CharInteractable.InteractionPosition.localPosition.z);

            return CharInteractable.InteractionPosition.parent.TransformPoint(localOffset);
        }

        /// <summary>
        /// Unlike GetAlternateInteractPos, this actually moves the point. Two calls return it to
        /// where it started, which is why it runs only when the sprite really flipped.
        /// </summary>
        private void SwapToAlternateInteractPos() {
            CharInteractable.InteractionPosition.localPosition =
                new Vector3(-CharInteractable.InteractionPosition.localPosition.x,
                CharInteractable.InteractionPosition.localPosition.y,
                CharInteractable.InteractionPosition.localPosition.z);
        }

        //When NPCs use this style of animation they all use override animators
        //We need to know which animations are present for talk loops and idles
        //Figure out now and make sure we use that info to filter all operations
        private void SetupNPCOverrideAnimator() {
            // Only override controllers are scanned. With a plain controller every talk flag stays
            // false, and PlaySpeakingAnim fires no talk trigger.
            if (Animator) {
                if (Animator.runtimeAnimatorController is AnimatorOverrideController) {
                    AnimatorOverrideController overrideAnimator = Animator.runtimeAnimatorController as AnimatorOverrideController;
                    var animList = new List<KeyValuePair<AnimationClip, AnimationClip>>();
                    overrideAnimator.GetOverrides(animList);

                    foreach (KeyValuePair<AnimationClip, AnimationClip> anim in animList) {
                        // Overrides that lack an original or a replacement clip are skipped, so an
                        // unassigned slot does not count as present.
                        if (anim.Key == null || anim.Value == null) {
                            continue;
                        }

                        // Matching is by substring of the original clip's name. An Intro clip sets
                        // the animator's matching HasIntro bool, and a Loop clip marks that talk
                        // number as available.
                        if (anim.Key.name.Contains("Talk One Intro")) {
                            Animator.SetBool("TalkOneHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk One Loop")) {
                            _hasTalkOne = true;
                        }

                        if (anim.Key.name.Contains("Talk Two Intro")) {
                            Animator.SetBool("TalkTwoHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Two Loop")) {
                            _hasTalkTwo = true;
                        }

                        if (anim.Key.name.Contains("Talk Three Intro")) {
                            Animator.SetBool("TalkThreeHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Three Loop")) {
                            _hasTalkThree = true;
                        }

                        if (anim.Key.name.Contains("Talk Four Intro")) {
                            Animator.SetBool("TalkFourHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Four Loop")) {
                            _hasTalkFour = true;
                        }

                        if (anim.Key.name.Contains("Talk Five Intro")) {
                            Animator.SetBool("TalkFiveHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Five Loop")) {
                            _hasTalkFive = true;
                        }

                        if (anim.Key.name.Contains("Talk Six Intro")) {
                            Animator.SetBool("TalkSixHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Six Loop")) {
                            _hasTalkSix = true;
                        }

                        if (anim.Key.name.Contains("Talk Seven Intro")) {
                            Animator.SetBool("TalkSevenHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Seven Loop")) {
                            _hasTalkSeven = true;
                        }

                        if (anim.Key.name.Contains("Talk Eight Intro")) {
                            Animator.SetBool("TalkEightHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Eight Loop")) {
                            _hasTalkEight = true;
                        }

                        if (anim.Key.name.Contains("Talk Nine Intro")) {
                            Animator.SetBool("TalkNineHasIntro", true);
                        }

                        if (anim.Key.name.Contains("Talk Nine Loop")) {
                            _hasTalkNine = true;
                        }
                    }
                }
            }
        }


    } //////////// END CLASS NPC
} //////////// END NAMESPACE AdventureCore
