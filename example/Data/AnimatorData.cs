// The animator stage's data: its counters, clips, music and the animator controllers whose states hold the game's StateMachineBehaviours (jobs L1, L2).
using System.Linq;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static class AnimatorData
    {
        /// <summary>
        /// Two seconds long: 88200 samples at the 44100 Hz rate that Build passes to
        /// AudioClip.Create.
        /// </summary>
        public static AudioClip Jingle;
        /// <summary>
        /// One second long (44100 samples at 44100 Hz). The name matches the "_sfxName" that the
        /// Radio controller's On state asks for.
        /// </summary>
        public static AudioClip Static;
        /// <summary>
        /// Thirty seconds long: 1323000 samples / 44100 Hz = 30. AddMusic plays it in the animator
        /// stage scene.
        /// </summary>
        public static AudioClip StageMusic;

        /// <summary>
        /// Registers the stage counters and creates the three clips. The controllers read these
        /// static fields when they are built, so Lamp, Gong and Radio expect this method to have
        /// run first.
        /// </summary>
        public static void Build()
        {
            // Each of these six counters gets the range 0 to 9. Lamp and Gong later look up "Stage
            // Lamp Lit", "Stage Gong Rung" and "Stage Gong Left" by name.
            foreach (string name in new[] { "Stage Lamp Lit", "Stage Gong Begun", "Stage Gong Rung", "Stage Gong Ended", "Stage Gong Triggered", "Stage Gong Left" })
            {
                GameData.Counter(name, 0, 9);
            }
            // The use count gets the wider range 0 to 99, because Lamp increments it on every
            // switch-on and never lowers it.
            GameData.Counter("Stage Lamp Uses", 0, 99);
            Jingle = AudioClip.Create("Radio Jingle", 88200, 1, 44100, false);
            Static = AudioClip.Create("Radio Static", 44100, 1, 44100, false);
            StageMusic = AudioClip.Create("Stage Overture", 1323000, 1, 44100, false);
        }

        public static void AddMusic(MusicManager music)
        {
            // A single entry with an empty condition, holding only StageMusic for the animator
            // stage scene.
            SceneMusic overture = new SceneMusic { SceneName = Scenes.AnimatorStage, Music = new[] { new Music { Clip = StageMusic, Conditions = Kit.Condition() } } };
            // Reads the manager's existing "_sceneMusic" array and writes back a copy with the
            // overture appended, so entries already registered, such as those from
            // AudioData.AddTo, are kept.
            Kit.Set(music, "_sceneMusic", Kit.Get<SceneMusic[]>(music, "_sceneMusic").Concat(new[] { overture }).ToArray());
        }

        /// <summary>
        /// Makes a named controller and declares each (name, type) pair in the order given. It adds
        /// no states; every builder below adds its own states and transitions after calling this.
        /// </summary>
        public static RuntimeAnimatorController Controller(string name, params (string name, AnimatorControllerParameterType type)[] parameters)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
            foreach ((string param, AnimatorControllerParameterType type) in parameters)
            {
                controller.AddParameter(param, type);
            }
            return controller;
        }

        /// <summary>
        /// A two-state switch driven by one bool. For example, Toggle("Door", "Shut", "Open",
        /// "Ajar") goes Shut→Open while Ajar is true and Open→Shut once it is false again.
        /// </summary>
        public static RuntimeAnimatorController Toggle(string name, string off, string on, string parameter)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
            AnimatorState offState = controller.AddState(off, 1f, true);
            AnimatorState onState = controller.AddState(on, 1f, true);
            controller.AddParameter(parameter, AnimatorControllerParameterType.Bool);
            offState.AddTransition(onState, new AnimatorCondition(AnimatorConditionMode.If, parameter));
            onState.AddTransition(offState, new AnimatorCondition(AnimatorConditionMode.IfNot, parameter));
            return controller;
        }

        /// <summary>
        /// Creates the behaviour asset under the type's own name. The fields are passed on as
        /// alternating field-name/value pairs, as every caller shows. Behaviours are added in call
        /// order, so a state's list follows the order of the Behaviour calls.
        /// </summary>
        public static T Behaviour<T>(AnimatorState state, params object[] fields) where T : StateMachineBehaviour
        {
            T behaviour = Kit.Asset<T>(typeof(T).Name, fields);
            state.behaviours.Add(behaviour);
            return behaviour;
        }

        /// <summary>
        /// Builds the same If condition as a bool test would. On a Trigger parameter this reads as
        /// "fire when set".
        /// </summary>
        public static AnimatorCondition Trigger(string name)
        {
            return new AnimatorCondition(AnimatorConditionMode.If, name);
        }

        /// <summary>
        /// Lamp: a Loading state that waits for the saved use count, then an Off/On switch on
        /// "Use". On switches on, it counts a use, marks the lamp lit and turns on the portrait
        /// highlight; when On is left, both are undone.
        /// </summary>
        public static RuntimeAnimatorController Lamp()
        {
            RuntimeAnimatorController c = Controller("Lamp", ("Use", AnimatorControllerParameterType.Trigger), ("Uses", AnimatorControllerParameterType.Int), ("Loaded", AnimatorControllerParameterType.Bool));
            AnimatorState loading = c.AddState("Loading", 1f, true);
            AnimatorState off = c.AddState("Off", 1f, true);
            AnimatorState on = c.AddState("On", 1f, true);
            // These two lookups find the counters that Build registered, with ranges 0 to 99 and 0
            // to 9.
            CounterData uses = GameData.Counter("Stage Lamp Uses");
            CounterData lit = GameData.Counter("Stage Lamp Lit");
            // Loading holds two behaviours. One checks the "Stage Lamp Uses" counter against the
            // "Uses" parameter; the other copies the counter into "Uses". The empty tag and name
            // strings leave the target unnamed.
            Behaviour<NextStateOnCounterValuesLoaded>(loading, "valuesToCheck", new[] { new NextStateOnCounterValuesLoaded.CounterValueCheck { dataToGet = uses, parameterValue = "Uses" } });
            Behaviour<GetCounterValueToIntegerParameter>(loading, "objTag", "", "objName", "", "parameter", "Uses", "dataToGet", uses);
            // Loading only leaves when the "Loaded" bool is true, and nothing leads back into it.
            // The lamp therefore starts in Off only after loading, and the Use trigger has no
            // effect before that.
            loading.AddTransition(off, new AnimatorCondition(AnimatorConditionMode.If, "Loaded"));
            off.AddTransition(on, Trigger("Use"));
            on.AddTransition(off, Trigger("Use"));
            // Each entry into On adds 1 to the uses counter. After three switch-ons from 0 it
            // reads 3, and it is never lowered here.
            Behaviour<SetCounterOnEnterState>(on, "counter", uses, "op", SetCounterOnEnterState.OpType.Increment);
            // Lit is set to 1 on entering On and decremented on leaving it. One on/off cycle
            // therefore goes 0→1→0, as long as nothing else changes the counter.
            Behaviour<SetCounterOnEnterState>(on, "counter", lit, "op", SetCounterOnEnterState.OpType.Set, "value", 1);
            Behaviour<SetCounterOnExitState>(on, "counter", lit, "op", SetCounterOnExitState.OpType.Decrement);
            Behaviour<TogglePortraitHighlightOnStateEnter>(on, "_highlightEnabled", true);
            Behaviour<TogglePortraitHighlightOnStateExit>(on, "_highlightEnabled", false);
            return c;
        }

        /// <summary>
        /// Curtain: "Use" opens a Show state that returns to Closed by itself. While it lasts,
        /// input and the HUD are switched off and the player is paused. The paired exit behaviours
        /// and "_unpauseOnExit" undo all three when Show is left.
        /// </summary>
        public static RuntimeAnimatorController Curtain()
        {
            RuntimeAnimatorController c = Controller("Curtain", ("Use", AnimatorControllerParameterType.Trigger));
            AnimatorState closed = c.AddState("Closed", 1f, true);
            AnimatorState show = c.AddState("Show", 2f);
            closed.AddTransition(show, Trigger("Use"));
            // The return uses the overload without a condition, so Show needs no second trigger to
            // go back to Closed.
            show.AddTransition(closed, true, 1f);
            Behaviour<ToggleInputOnStateEnter>(show, "_inputEnabled", false);
            Behaviour<ToggleHUDOnStateEnter>(show, "_showHUD", false);
            Behaviour<PausePlayerOnEnterState>(show, "_pausePlayer", true, "_unpauseOnExit", true);
            Behaviour<DebugBreakOnEnter>(show);
            // The exit pair mirrors the enter pair above. Removing one of them would leave input
            // or the HUD off after the show.
            Behaviour<ToggleInputOnStateExit>(show, "_inputEnabled", true);
            Behaviour<ToggleHUDOnStateExit>(show, "_showHUD", true);
            return c;
        }

        /// <summary>
        /// Crane: "Use" starts a Rest→Zoom→Pan→Rest cycle. Only the first step waits for the
        /// trigger; the other two transitions take no condition.
        /// </summary>
        public static RuntimeAnimatorController Crane()
        {
            RuntimeAnimatorController c = Controller("Crane", ("Use", AnimatorControllerParameterType.Trigger));
            AnimatorState rest = c.AddState("Rest", 1f, true);
            AnimatorState zoom = c.AddState("Zoom", 1f);
            AnimatorState pan = c.AddState("Pan", 2f);
            rest.AddTransition(zoom, Trigger("Use"));
            zoom.AddTransition(pan, true, 1f);
            pan.AddTransition(rest, true, 1f);
            // Zoom sets a zoom target of 3 with a camera height offset of 1, sets the "Monitor
            // Camera" to an orthographic value of 2 and a y value of 1.5, and starts a shake of
            // magnitude 0.25 for 0.5 with no delay.
            Behaviour<ZoomToTargetOnState>(zoom, "_zoomTarget", 3f, "_cameraHeightOffset", 1f);
            Behaviour<SetCameraParamsOnEnter>(zoom, "cameraName", "Monitor Camera", "ortho", 2f, "yValue", 1.5f);
            Behaviour<ScreenShakeOnEnter>(zoom, "ShakeMagnitude", 0.25f, "ShakeLength", 0.5f, "ShakeDelay", 0f);
            // Pan moves to the object named "Stage Gong" over 0.5, and "_panBackOnExit" returns
            // the view when Pan hands back to Rest.
            Behaviour<PanToTargetOnState>(pan, "_panTarget", "Stage Gong", "_panTime", 0.5f, "_panBackOnExit", true, "ZoomOffset", Vector3.zero);
            return c;
        }

        /// <summary>
        /// Radio: an Off/On switch on "Use". Each entry into On plays the Jingle, starts the "Radio
        /// Static" effect half a unit later and stops the music. Leaving On has no behaviours, so
        /// none of this is undone there.
        /// </summary>
        public static RuntimeAnimatorController Radio()
        {
            RuntimeAnimatorController c = Controller("Radio", ("Use", AnimatorControllerParameterType.Trigger));
            AnimatorState off = c.AddState("Off", 1f, true);
            AnimatorState on = c.AddState("On", 1f, true);
            off.AddTransition(on, Trigger("Use"));
            on.AddTransition(off, Trigger("Use"));
            // The clip is read from the static field at build time, so Build has to have created
            // Jingle before this runs.
            Behaviour<PlaySoundOnStateEnter>(on, "clip", Jingle);
            Behaviour<ActivateSFXOnEnter>(on, "_sfxName", "Radio Static", "_sfxDelay", 0.5f);
            Behaviour<StopMusic>(on);
            return c;
        }

        /// <summary>
        /// Fuse: "Use" moves Idle to Burning, which falls back to Idle without a condition.
        /// Entering Burning starts "Stage Sparks" after a 0.5 delay; leaving it starts "Stage
        /// Smoke" at once.
        /// </summary>
        public static RuntimeAnimatorController Fuse()
        {
            RuntimeAnimatorController c = Controller("Fuse", ("Use", AnimatorControllerParameterType.Trigger));
            AnimatorState idle = c.AddState("Idle", 1f, true);
            AnimatorState burning = c.AddState("Burning", 1f);
            idle.AddTransition(burning, Trigger("Use"));
            burning.AddTransition(idle, true, 1f);
            Behaviour<ActivateVFXOnEnter>(burning, "_vfxName", "Stage Sparks", "_vfxDelay", 0.5f);
            Behaviour<ActivateVFXOnExit>(burning, "_vfxName", "Stage Smoke", "_vfxDelay", 0f);
            return c;
        }

        /// <summary>
        /// Builds one controller per object, named from it. For example, Vfx("Stage Sparks") gives
        /// "VFX Stage Sparks", whose "Activate" trigger shows the object for a 0.5 Burst state
        /// before returning to Hidden and disabling the renderer.
        /// </summary>
        public static RuntimeAnimatorController Vfx(string objectName)
        {
            RuntimeAnimatorController c = Controller("VFX " + objectName, ("Activate", AnimatorControllerParameterType.Trigger));
            AnimatorState hidden = c.AddState("Hidden", 1f, true);
            AnimatorState burst = c.AddState("Burst", 0.5f);
            hidden.AddTransition(burst, Trigger("Activate"));
            burst.AddTransition(hidden, true, 1f);
            Behaviour<ActivateSpriteOnEnter>(burst, "objectsToActivate", new[] { objectName });
            Behaviour<DisableRendererOnExitState>(burst);
            return c;
        }

        /// <summary>
        /// Wardrobe: an Open/Closed switch on "Use". Opening reveals the coat and the ghost, turns
        /// on the footlights, flips the sprite, swaps the mirror props' controller to the given
        /// override and dresses the "Joey Sprite" in the given costume. Leaving Open puts the coat,
        /// sort order and ghost back.
        /// </summary>
        public static RuntimeAnimatorController Wardrobe(AnimatorOverrideController mirror, RuntimeAnimatorController costume)
        {
            RuntimeAnimatorController c = Controller("Wardrobe", ("Use", AnimatorControllerParameterType.Trigger));
            AnimatorState closed = c.AddState("Closed", 1f, true);
            AnimatorState open = c.AddState("Open", 1f, true);
            closed.AddTransition(open, Trigger("Use"));
            open.AddTransition(closed, Trigger("Use"));
            // Closed resets flipX to false on entry, undoing the flip that Open applies below. The
            // empty name is passed for "nameToGet".
            Behaviour<SetSpriteRendererOnEnter>(closed, "nameToGet", "", "flipX", false, "flipY", false);
            Behaviour<ActivateSpriteOnEnter>(open, "objectsToActivate", new[] { "Wardrobe Coat" });
            Behaviour<SetObjectEnabledInScene>(open, "objName", "Wardrobe Ghost", "objTag", "", "enable", true);
            Behaviour<SetObjectEnabledInScene>(open, "objName", "Stage Footlights", "objTag", "", "enable", true);
            // On opening, the ghost's sorting order is raised to 7. On exit it is "Stage
            // Wardrobe", not the ghost, whose order is set to 2.
            Behaviour<SetSortOrderOnStateEnter>(open, "objName", "Wardrobe Ghost", "sortingOrder", 7);
            Behaviour<SetSpriteRendererOnEnter>(open, "nameToGet", "", "flipX", true, "flipY", false);
            // Only objects that are tagged "Prop" and whose names start with "Stage Mirror" get
            // the override controller passed in as mirror.
            Behaviour<SwapAnimControllerOnStateEnter>(open, "objectTag", "Prop", "objectNameStartsWith", "Stage Mirror", "overrideController", mirror);
            // Both the swap and the costume change run on every entry into Open. The exit
            // behaviours below do not restore them.
            Behaviour<ChangeAnimatorController>(open, "objectName", "Joey Sprite", "controller", costume);
            Behaviour<DeactivateSpriteOnExit>(open, "objsToDeactivate", new[] { "Wardrobe Coat" });
            Behaviour<SetSortOrderOnStateExit>(open, "objName", "Stage Wardrobe", "sortingOrder", 2);
            // On exit the ghost is first moved to (3, -1, 0) and then deactivated by the next
            // behaviour, following the order in which they were added.
            Behaviour<UpdatePositionOnStateExit>(open, "objectName", "Wardrobe Ghost", "newPosition", new Vector3(3f, -1f, 0f));
            Behaviour<DeactivateOnExit>(open, "objsToDeactivate", new[] { "Wardrobe Ghost" });
            return c;
        }

        /// <summary>
        /// A controller with no parameters and one state, "Reflect".
        /// </summary>
        public static RuntimeAnimatorController Mirror()
        {
            RuntimeAnimatorController c = Controller("Mirror");
            c.AddState("Reflect", 1f, true);
            return c;
        }

        /// <summary>
        /// Costume: a standing state with one-shot Bow and Wave states that return to Stand by
        /// themselves. The parameter list also declares the movement, facing, idle and talk
        /// parameters, which this method gives no states or transitions.
        /// </summary>
        public static RuntimeAnimatorController Costume()
        {
            RuntimeAnimatorController c = Controller("Joey Stage Costume", ("Moving", AnimatorControllerParameterType.Bool), ("Facing", AnimatorControllerParameterType.Int),
                ("MoveDirection", AnimatorControllerParameterType.Int), ("DisableIdleInterrupt", AnimatorControllerParameterType.Bool),
                ("IdleInterrupt", AnimatorControllerParameterType.Trigger), ("Talk/TalkDone", AnimatorControllerParameterType.Trigger),
                ("Bow", AnimatorControllerParameterType.Trigger), ("Wave", AnimatorControllerParameterType.Trigger));
            AnimatorState stand = c.AddState("Stand", 1f, true);
            AnimatorState bow = c.AddState("Bow", 0.5f);
            AnimatorState wave = c.AddState("Wave", 0.5f);
            stand.AddTransition(bow, Trigger("Bow"));
            stand.AddTransition(wave, Trigger("Wave"));
            bow.AddTransition(stand, true, 1f);
            wave.AddTransition(stand, true, 1f);
            // The two messengers differ only in "FireOnExit": true for Bow, false for Wave. This
            // messenger is what a waiting TriggerNode relies on to finish.
            Behaviour<AnimFinishMessenger>(bow, "FireOnExit", true);
            Behaviour<AnimFinishMessenger>(wave, "FireOnExit", false);
            return c;
        }

        /// <summary>
        /// Switchboard: each "Use" plays Flip once and returns to Idle. On entering Flip, the
        /// behaviours drive the animators of "Prop"-tagged "Stage Bell" objects and this
        /// controller's own "Flips" and "Roll". Every bell parameter named here is one that Bell()
        /// declares.
        /// </summary>
        public static RuntimeAnimatorController Switchboard()
        {
            RuntimeAnimatorController c = Controller("Switchboard", ("Use", AnimatorControllerParameterType.Trigger), ("Flips", AnimatorControllerParameterType.Int), ("Roll", AnimatorControllerParameterType.Int));
            AnimatorState idle = c.AddState("Idle", 1f, true);
            AnimatorState flip = c.AddState("Flip", 0.5f);
            idle.AddTransition(flip, Trigger("Use"));
            flip.AddTransition(idle, true, 1f);
            // Alternates "Lit" on the bell, so it turns on and off with successive flips.
            Behaviour<AlternateBoolenParameter>(flip, "objTag", "Prop", "objName", "Stage Bell", "parameter", "Lit");
            Behaviour<SetIntegerAnimationParameterOnEnter>(flip, "objTag", "Prop", "objName", "Stage Bell", "parameter", "Volume", "newValue", 3);
            Behaviour<SetBooleanAnimationParameterOnEnter>(flip, "objTag", "Prop", "objName", "Stage Bell", "parameter", "Muted", "value", false);
            // Sets "Armed" and "Polished" in one behaviour. "Armed" is set back to false on exit
            // below.
            Behaviour<SetBooleanAnimationParametersOnEnter>(flip, "objTag", "Prop", "objName", "Stage Bell", "values", new[]
            {
                new SetBooleanAnimationParametersOnEnter.ParamValPair { parameter = "Armed", value = true },
                new SetBooleanAnimationParametersOnEnter.ParamValPair { parameter = "Polished", value = true }
            });
            // The empty "objectName" is used for "Flips", as for the Pigeon's own counters.
            Behaviour<IncrementIntValueOnEnter>(flip, "objectName", "", "paramName", "Flips");
            // Rolls "Roll" with a minimum of 1 and a bound of 4 on each entry into Flip.
            Behaviour<RandomizeIntegerParameterValue>(flip, "parameter", "Roll", "minValue", 1, "maxBound", 4);
            // Setting "Ring" here and "Hush" on exit moves the Bell's Quiet→Ringing→Quiet
            // transitions once per flip.
            Behaviour<SetAnimatorTriggerOnEnter>(flip, "objectTag", "Prop", "objectNameStartsWith", "Stage Bell", "triggerName", "Ring");
            Behaviour<SetBooleanAnimationParameterOnExit>(flip, "objTag", "Prop", "objName", "Stage Bell", "parameter", "Armed", "value", false);
            Behaviour<SetAnimatorTriggerOnExit>(flip, "objectTag", "Prop", "objectNameStartsWith", "Stage Bell", "triggerName", "Hush");
            return c;
        }

        /// <summary>
        /// Bell: Quiet and Ringing, switched by the "Ring" and "Hush" triggers. Its parameters
        /// include the names the Switchboard writes to.
        /// </summary>
        public static RuntimeAnimatorController Bell()
        {
            RuntimeAnimatorController c = Controller("Bell", ("Ring", AnimatorControllerParameterType.Trigger), ("Hush", AnimatorControllerParameterType.Trigger),
                ("Lit", AnimatorControllerParameterType.Bool), ("Armed", AnimatorControllerParameterType.Bool), ("Polished", AnimatorControllerParameterType.Bool),
                ("Volume", AnimatorControllerParameterType.Int));
            c.AddParameter("Muted", AnimatorControllerParameterType.Bool, 1f);
            AnimatorState quiet = c.AddState("Quiet", 1f, true);
            AnimatorState ringing = c.AddState("Ringing", 1f, true);
            quiet.AddTransition(ringing, Trigger("Ring"));
            ringing.AddTransition(quiet, Trigger("Hush"));
            // On entering Ringing, "resetAllTriggers" is set and no trigger name is given.
            Behaviour<ResetTriggerParameterOnEnter>(ringing, "objTag", "", "objName", "", "parameter", "", "resetAllTriggers", true);
            return c;
        }

        /// <summary>
        /// Pigeon: Idle picks Peck, Coo or nothing by weight every 0.2 to 0.4. "Use" from any state
        /// plays Startled. Each short action returns to Idle by itself and updates a counter or
        /// flag of its own.
        /// </summary>
        public static RuntimeAnimatorController Pigeon()
        {
            RuntimeAnimatorController c = Controller("Pigeon", ("Use", AnimatorControllerParameterType.Trigger), ("Peck", AnimatorControllerParameterType.Trigger),
                ("Coo", AnimatorControllerParameterType.Trigger), ("Pause", AnimatorControllerParameterType.Bool), ("Pecks", AnimatorControllerParameterType.Int), ("Coos", AnimatorControllerParameterType.Int));
            AnimatorState idle = c.AddState("Idle", 1f, true);
            AnimatorState peck = c.AddState("Pecking", 0.1f);
            AnimatorState coo = c.AddState("Cooing", 0.1f);
            AnimatorState startled = c.AddState("Startled", 0.2f);
            idle.AddTransition(peck, Trigger("Peck"));
            idle.AddTransition(coo, Trigger("Coo"));
            // An any-state transition, so "Use" interrupts Pecking or Cooing as well as Idle.
            c.AddAnyStateTransition(startled, Trigger("Use"));
            foreach (AnimatorState state in new[] { peck, coo, startled })
            {
                state.AddTransition(idle, true, 1f);
            }
            // The weights are 3, 1 and 1, out of a total of 5. Peck carries three fifths of the
            // weight; Coo and the do-nothing entry carry one fifth each.
            Behaviour<WeightedAnimPicker>(idle, "MinTimeBetweenActions", 0.2f, "MaxTimeBetweenActions", 0.4f, "AnimOptions", new[]
            {
                new WeightedAnimPicker.PickerEntry { AnimParam = new AnimParamHelper { ParamName = "Peck" }, Weight = 3f },
                new WeightedAnimPicker.PickerEntry { AnimParam = new AnimParamHelper { ParamName = "Coo" }, Weight = 1f },
                new WeightedAnimPicker.PickerEntry { AnimParam = new AnimParamHelper(), Weight = 1f, DoNothing = true }
            }.ToList());
            Behaviour<IncrementIntValueOnEnter>(peck, "objectName", "", "paramName", "Pecks");
            Behaviour<IncrementIntValueOnEnter>(coo, "objectName", "", "paramName", "Coos");
            // Each Startled entry flips this pigeon's own "Pause" bool; the empty tag and name
            // leave the target unnamed.
            Behaviour<AlternateBoolenParameter>(startled, "objTag", "", "objName", "", "parameter", "Pause");
            return c;
        }

        /// <summary>
        /// Gong: "Use" moves Still to Ring. Ring leaves only on "Next" and goes to Echo, which
        /// returns to Still by itself. Ring's clip events and behaviours report the begin and end,
        /// raise two stage counters and show a header.
        /// </summary>
        public static RuntimeAnimatorController Gong()
        {
            RuntimeAnimatorController c = Controller("Gong", ("Use", AnimatorControllerParameterType.Trigger), ("Next", AnimatorControllerParameterType.Trigger));
            c.AddParameter("Speed", AnimatorControllerParameterType.Float, 1f);
            AnimatorState still = c.AddState("Still", 1f, true);
            AnimatorState ring = c.AddState("Ring", 1f, true);
            AnimatorState echo = c.AddState("Echo", 1f);
            // Ring's clip fires "DoEvent" and "SetSortingLayer" (with 3) at time 0, then
            // "ChangePlaybackSpeed" with 1.5 halfway through at 0.5.
            ring.clip.events = new[]
            {
                new AnimationEvent { time = 0f, functionName = "DoEvent" },
                new AnimationEvent { time = 0f, functionName = "SetSortingLayer", intParameter = 3 },
                new AnimationEvent { time = 0.5f, functionName = "ChangePlaybackSpeed", floatParameter = 1.5f }
            };
            still.AddTransition(ring, Trigger("Use"));
            ring.AddTransition(echo, Trigger("Next"));
            echo.AddTransition(still, true, 1f);
            Behaviour<OnAnimStateBeginString>(ring, "OutcomeType", "Begin");
            // Each entry into Ring adds 1 to "Stage Gong Rung" (range 0 to 9 from Build), and each
            // exit adds 1 to "Stage Gong Left".
            Behaviour<OutcomeOnStateEnter>(ring, "Outcome", OutcomeData.CounterOutcome(GameData.Counter("Stage Gong Rung"), CounterChangeType.Increment, 0));
            // One white "Gong!" line with black stroke, at size 60, shown for 1, with
            // "goToNextStateWhenFinished" set.
            Behaviour<SetHeaderOnState>(ring, "headerMessages", new[] { new HeaderMessage { DisplayText = "Gong!", time = 1f, fontSize = 60, fontColor = Color.white, fontColor2 = Color.white, strokeColor1 = Color.black, strokeColor2 = Color.black } }, "goToNextStateWhenFinished", true);
            Behaviour<OnAnimStateEnd>(ring);
            Behaviour<OnAnimStateEndString>(ring, "OutcomeType", "End");
            Behaviour<OutcomeOnStateExit>(ring, "Outcome", OutcomeData.CounterOutcome(GameData.Counter("Stage Gong Left"), CounterChangeType.Increment, 0));
            // On leaving Echo, "justDeactivateEverything" is used instead of a list of names.
            Behaviour<DeactivateOnExit>(echo, "justDeactivateEverything", true);
            return c;
        }

        /// <summary>
        /// Cart: "Use" starts Rolling, which moves the cart. The movement's end sets "Arrived", and
        /// that bool is the only way from Rolling to Stopped. Nothing leads out of Stopped.
        /// </summary>
        public static RuntimeAnimatorController Cart()
        {
            RuntimeAnimatorController c = Controller("Cart", ("Use", AnimatorControllerParameterType.Trigger), ("Arrived", AnimatorControllerParameterType.Bool));
            AnimatorState parked = c.AddState("Parked", 1f, true);
            AnimatorState rolling = c.AddState("Rolling", 1f, true);
            AnimatorState stopped = c.AddState("Stopped", 1f, true);
            parked.AddTransition(rolling, Trigger("Use"));
            rolling.AddTransition(stopped, new AnimatorCondition(AnimatorConditionMode.If, "Arrived"));
            // On entering Rolling, "Stage Cart" walks to "Cart Stop". On exit, "Cart Flag" is
            // teleported to "Flag Pole". When the enter move ends, "Arrived" is set to true.
            Behaviour<MoveActionOnState>(rolling,
                "_moveActionOnEnter", Kit.Set(new MovementAction(), "_object", "Stage Cart", "_targetDestination", "Cart Stop", "_anim", ""),
                "_moveActionOnExit", Kit.Set(new MovementAction(), "_object", "Cart Flag", "_targetDestination", "Flag Pole", "_anim", "", "_teleportMove", true),
                "_paramToSetOnEnterMoveEnd", new AnimParamHelper { ParamName = "Arrived", ParamType = AnimatorControllerParameterType.Bool, BoolParamValue = true });
            return c;
        }

        public static OutcomeCanvas Animate(string objectName, string trigger)
        {
            // The canvas is named from both arguments. For example, Animate("Stage Gong", "Use")
            // gives "Stage Gong Use", with a single node that does not wait.
            return Kit.OutcomeCanvas(objectName + " " + trigger, false, TriggerNode(objectName, trigger));
        }

        // A node that sets the trigger on the named object's animators; waiting, it finishes once the object's Character hears that the animation is done (AnimFinishMessenger).
        public static OutcomeBase TriggerNode(string objectName, string trigger, bool wait = false)
        {
            // A single trigger parameter set with no Value, as a trigger needs none. The wait flag
            // is passed through as "WaitForAnimFinish".
            return Kit.OutcomeNode(trigger, 0f, null, Kit.Asset<OutcomeActionAnimation>("Animation", "WaitForAnimFinish", wait, "AnimParams",
                new[] { new AnimParamSet { ObjectName = objectName, ParamName = trigger, Type = AnimatorControllerParameterType.Trigger } }));
        }
    }
}
