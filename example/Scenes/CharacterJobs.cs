// The character scenes (jobs G1-G6): the backyard (walking, party, NPC, scripted moves, one-shots) and the street (the NPC's second goal), the door to them and the heroes' animators.
using System.Globalization;
using System.Linq;
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using PointerTrigger = UnityEngine.EventSystems.EventTrigger;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Spawn points match these names as PreviousScene, so the backyard's and street's spawn
        /// lists depend on them as written.
        /// </summary>
        public const string Backyard = "201 Joey Backyard";
        public const string Street = "202 Joey Street";

        static void BuildBackyardDoor(Transform environment)
        {
            Kit.Hotspot(Kit.Point("Backyard Door", environment, -7f, -2f), true, Kit.Verb("Go", CharacterData.ToBackyard));
        }

        static void BuildBackyard()
        {
            AdventureCore.SceneManager manager = Kit.Go("Scene Manager").AddComponent<AdventureCore.SceneManager>();
            GameObject environment = Kit.Go("Environment");
            Transform env = environment.transform;
            Walkable("Backyard", env, new Vector2(-9f, -5f), new Vector2(9f, 1f));
            // Rear and front markers sit on the walkable's top edge (y 1) and bottom edge (y -5).
            // Their scales are 0.6 and 1.2 and their z values 1 and -1, so the whole floor lies
            // between them.
            Transform rear = Place(Kit.Go("Rear Floor Marker", env), -4f, 1f, 1f);
            rear.localScale = new Vector3(0.6f, 0.6f, 1f);
            Transform front = Place(Kit.Go("Front Floor Marker", env), -4f, -5f, -1f);
            front.localScale = new Vector3(1.2f, 1.2f, 1f);
            // -9.6 is half the 19.2 width of the floor collider built in Walkable.
            Transform left = Place(Kit.Go("Left Scene Marker", env), -9.6f, 0f);
            // The porch, centred at (-6,-2) and 6 by 6, spans x -9 to -3 and y -5 to 1; the lawn
            // spans x 3 to 9. Both cover the walkable's full height and leave x -3 to 3 with no
            // floor patch.
            FloorPatch("Porch Boards", env, Floor.Material.Wood, new Vector2(-6f, -2f), new Vector2(6f, 6f));
            FloorPatch("Lawn", env, Floor.Material.Grass, new Vector2(6f, -2f), new Vector2(6f, 6f));

            Interactable shed = Kit.Hotspot(Kit.Point("Shed", env, -6f, 1.5f), true, Kit.Verb("Open", CharacterData.OpenShed, "_mustApproach", true));
            shed.InteractionPosition = Place(Kit.Go("Shed Door", shed.transform), -6f, 0f);
            shed.FollowerInteractPosition = Place(Kit.Go("Shed Side", shed.transform), -7.5f, -0.5f);
            Interactable gate = Kit.Hotspot(Kit.Point("Yard Gate", env, 9f, 0f), true, Kit.Verb("Go", CharacterData.ToStreet, "_mustApproach", true));
            gate.InteractionPosition = Place(Kit.Go("Yard Gate Step", gate.transform), 8.5f, -0.5f);
            GameObject flowers = Kit.Go("Flower Bed", env);
            Place(flowers, -5f, -4.2f);
            Kit.Add<BoxCollider2D>(flowers, "size", new Vector2(2f, 1f));
            flowers.AddComponent<MoveActionTarget>();
            Place(Kit.Go("Porch Steps", env), -4f, 0.5f);
            Place(Kit.Go("Garden Bench", env), 3f, -1.5f);
            Place(Kit.Go("Wheelbarrow", env), 0f, -4f).gameObject.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Wheelbarrow");
            Interactable lift = Kit.Hotspot(Kit.Point("Garden Lift", env, -2f, -4.5f), true, Kit.Verb("Ride", CharacterData.RideLift, "_mustApproach", true));
            // The lift's own point is the approach target, so the party walks onto the lift rather
            // than to a step beside it.
            lift.InteractionPosition = lift.transform;
            // Unity sends the ride clip's MoveHeroes event to scripts on the Animator's own
            // GameObject, so the helper must stay beside this Animator.
            lift.gameObject.AddComponent<ElevatorMoveHelper>();
            lift.gameObject.AddComponent<Animator>().runtimeAnimatorController = LiftController();
            // These four verbs pass no _mustApproach flag, unlike the shed, gate and lift. They
            // sit at y 2, above the walkable's top edge of 1.
            Kit.Hotspot(Kit.Point("Dinner Bell", env, -2f, 2f), true, Kit.Verb("Ring", CharacterData.RingBell));
            Kit.Hotspot(Kit.Point("Whistle", env, -1f, 2f), true, Kit.Verb("Blow", CharacterData.Whistle));
            Kit.Hotspot(Kit.Point("Trampoline", env, 0f, 2f), true, Kit.Verb("Bounce", CharacterData.Trampoline));
            Kit.Hotspot(Kit.Point("Sprinkler Tap", env, 1f, 2f), true, Kit.Verb("Turn", CharacterData.SprinklerTap));
            GameObject sprinkler = Kit.Go("Sprinkler", env);
            Place(sprinkler, 2f, -3f);
            // One controller serves both heads. Each Animator keeps its own parameter values, so
            // the heads can be driven separately.
            RuntimeAnimatorController spray = SprinklerController();
            Kit.Go("Sprinkler Left Head", sprinkler.transform).AddComponent<Animator>().runtimeAnimatorController = spray;
            Kit.Go("Sprinkler Right Head", sprinkler.transform).AddComponent<Animator>().runtimeAnimatorController = spray;
            BuildMarvus(env, new Vector3(4f, -1f, 0f));
            BuildSoundOverlay();

            Transform fromStart = Place(Kit.Go("Spawn From Joey Start", env), -8f, -3f);
            Transform fromStreet = Place(Kit.Go("Spawn From Street", env), 7.5f, -1f);
            Place(Kit.Go("Jude Spawn", env), -8.5f, -4f);
            // Only arrival from the first scene runs JudeJoins. Coming back through the gate at
            // the right edge just faces the party left.
            GameSceneManager(manager.gameObject, environment, SceneExtents(env), "_rearMarker", rear, "_frontMarker", front, "_leftMarker", left,
                "_heroSpawnPoints", new[]
                {
                    new HeroSpawnPoint { PreviousScene = FirstScene, Location = fromStart, Facing = Facing.Right, Outcome = new OutcomeSequence { Sequence = CharacterData.JudeJoins } },
                    new HeroSpawnPoint { PreviousScene = Street, Location = fromStreet, Facing = Facing.Left }
                });
        }

        static void BuildStreet()
        {
            AdventureCore.SceneManager manager = Kit.Go("Scene Manager").AddComponent<AdventureCore.SceneManager>();
            GameObject environment = Kit.Go("Environment");
            Transform env = environment.transform;
            Walkable("Street", env, new Vector2(-9f, -5f), new Vector2(9f, 0f));
            GameObject scale = Kit.Go("Street Scale", env);
            // The three markers span the street's walkable height: rear at its top edge y 0 (scale
            // 0.7), middle halfway at -2.5 (scale 1), front at its bottom edge -5 (scale 1.1).
            // This scene hands them to a HeroScaleHandler instead of the backyard's rear and front
            // pair.
            Transform rear = Place(Kit.Go("Street Rear", scale.transform), 0f, 0f);
            rear.localScale = new Vector3(0.7f, 0.7f, 1f);
            Transform middle = Place(Kit.Go("Street Middle", scale.transform), 0f, -2.5f);
            Transform front = Place(Kit.Go("Street Front", scale.transform), 0f, -5f);
            front.localScale = new Vector3(1.1f, 1.1f, 1f);
            manager.ThreePointScaleObject = Kit.Add<HeroScaleHandler>(scale, "_rearMarker", rear, "_middleMarker", middle, "_frontMarker", front);
            Place(Kit.Go("Street Corner", env), -6f, -2f);
            Place(Kit.Go("Bus Stop", env), 6f, -2.5f);
            // The gate point at x -9.2 lies outside the walkable's left edge of -9. Its step at
            // (-8.5,-1.5) is inside, so that is where the party stops.
            Interactable gate = Kit.Hotspot(Kit.Point("Street Gate", env, -9.2f, -1f), true, Kit.Verb("Go", CharacterData.BackToBackyard, "_mustApproach", true));
            gate.InteractionPosition = Place(Kit.Go("Street Gate Step", gate.transform), -8.5f, -1.5f);
            BuildMarvus(env, new Vector3(0f, -2f, 0f));
            Transform fromBackyard = Place(Kit.Go("Spawn From Backyard", env), -7f, -3f);
            GameSceneManager(manager.gameObject, environment, SceneExtents(env), "_heroTint", new[] { new Color(1f, 0.8f, 0.6f) },
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = Backyard, Location = fromBackyard, Facing = Facing.Right } });
        }

        static void Walkable(string name, Transform env, Vector2 min, Vector2 max)
        {
            GameObject go = Kit.Go(name, env);
            // The click collider is always 19.2 by 10.8, whatever min and max are. Pointer events
            // fire over that whole box, while the nav polygon covers only the min-max rectangle.
            Kit.Add<BoxCollider2D>(go, "size", new Vector2(19.2f, 10.8f));
            // The alias keeps Unity's pointer EventTrigger apart from the EventTrigger used for
            // the Chittr contact buttons.
            PointerTrigger floor = go.AddComponent<PointerTrigger>();
            // SceneManager.instance is read when the pointer event fires, not when the floor is
            // built, so a scene manager must be live by then.
            Trigger(floor, EventTriggerType.PointerEnter, () => AdventureCore.SceneManager.instance.ShowWalkable(true));
            Trigger(floor, EventTriggerType.PointerExit, () => AdventureCore.SceneManager.instance.ShowWalkable(false));
            Trigger(floor, EventTriggerType.PointerClick, () => AdventureCore.SceneManager.instance.CurrentParty.WalkToPointer());
            // The corners go min, lower-right, max, upper-left, walking the rectangle's edge in
            // order; swapping two of them would make a crossed polygon. For the backyard, (-9,-5)
            // to (9,1) gives an 18 by 6 area.
            go.AddComponent<PolyNav2D>().polygons.Add(new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) });
        }

        /// <summary>
        /// Wraps a parameterless action for Unity's EventTrigger and drops the event data. Each
        /// call appends a new entry, so registering the same type twice makes both fire.
        /// </summary>
        static void Trigger(PointerTrigger trigger, EventTriggerType type, UnityAction call)
        {
            PointerTrigger.Entry entry = new PointerTrigger.Entry { eventID = type };
            entry.callback.AddListener(_ => call());
            trigger.triggers.Add(entry);
        }

        static void FloorPatch(string name, Transform env, Floor.Material material, Vector2 centre, Vector2 size)
        {
            GameObject go = Kit.Go(name, env);
            // NameToLayer returns -1 when the project defines no "Floor" layer, and
            // GameObject.layer rejects that value, so the layer must exist.
            go.layer = LayerMask.NameToLayer("Floor");
            Place(go, centre.x, centre.y);
            Kit.Add<BoxCollider2D>(go, "size", size);
            Kit.Add<Floor>(go, "mat", material);
        }

        /// <summary>
        /// Sets the world position, not the local one, so objects placed under a parent such as the
        /// shed or gate still get scene coordinates. Returns the transform so callers can chain
        /// scaling or components.
        /// </summary>
        static Transform Place(GameObject go, float x, float y, float z = 0f)
        {
            go.transform.position = new Vector3(x, y, z);
            return go.transform;
        }

        /// <summary>
        /// Marvus carries two Animators: the talk controller on the sprite child and the brain on
        /// the root. The talk controller supplies the OneshotOne trigger and the "Oneshot One"
        /// state that the idle-interrupt flag refers to.
        /// </summary>
        static NPC BuildMarvus(Transform parent, Vector3 position)
        {
            GameObject go = Kit.Go("Marvus", parent);
            go.transform.position = position;
            GameObject sprite = Kit.Go("Marvus Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Marvus");
            sprite.AddComponent<Animator>().runtimeAnimatorController = MarvusTalkController();
            go.AddComponent<Animator>().runtimeAnimatorController = BrainController("NPC Brain");
            go.AddComponent<PolyNavAgent>().maxSpeed = 2f;
            Interactable interactable = Kit.Add<Interactable>(go, "_bypassMenu", true, "_verbs", new[] { Kit.Verb("Talk", CharacterData.TalkToMarvus, "_mustApproach", true) });
            interactable.InteractionPosition = Kit.Go("Marvus Interaction Position", go.transform).transform;
            // This offset is local, unlike Place, so the point stays 1.5 left of Marvus wherever
            // he is put or walks.
            interactable.InteractionPosition.localPosition = new Vector3(-1.5f, 0f, 0f);
            Kit.Add<ConversationSpeaker>(go, "SpeakerId", ConversationSpeaker.SpeakerIdTypes.MARVUS, "TextColor", new Color32(255, 255, 255, 255));
            return Kit.Add<NPC>(go, "Id", CharacterData.Marvus, "SpriteTransform", sprite.transform, "UseOneShotOneAsIdleInterrupt", true, "AllowFacingChangeOnInteract", true);
        }

        /// <summary>
        /// Each name yields a Talk{Name} trigger, a Talk{Name}HasIntro bool, and an intro and a
        /// loop state. Nine names give 18 parameters and 18 states.
        /// </summary>
        static readonly string[] TalkNames = { "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };

        static AnimatorOverrideController MarvusTalkController()
        {
            RuntimeAnimatorController npc = new RuntimeAnimatorController { name = "NPC Talk" };
            foreach (string parameter in new[] { "Walk", "_IdleActive", "BlockTalk" })
            {
                npc.AddParameter(parameter, AnimatorControllerParameterType.Bool);
            }
            npc.AddParameter("OneshotOne", AnimatorControllerParameterType.Trigger);
            npc.AddParameter("TalkDone", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = npc.AddState("Idle", 1f, true);
            // These two behaviours keep _IdleActive true exactly while Idle is the current state.
            idle.behaviours.Add(Kit.Asset<SetBooleanAnimationParameterOnEnter>("Idle Active", "objTag", "", "parameter", "_IdleActive", "value", true));
            idle.behaviours.Add(Kit.Asset<SetBooleanAnimationParameterOnExit>("Idle Inactive", "objTag", "", "parameter", "_IdleActive", "value", false));
            AnimatorState walk = npc.AddState("Walk", 1f, true);
            AnimatorState interrupt = npc.AddState("Oneshot One", 1.5f);
            idle.AddTransition(walk, new AnimatorCondition(AnimatorConditionMode.If, "Walk"));
            walk.AddTransition(idle, new AnimatorCondition(AnimatorConditionMode.IfNot, "Walk"));
            idle.AddTransition(interrupt, new AnimatorCondition(AnimatorConditionMode.If, "OneshotOne"));
            interrupt.AddTransition(idle, true, 1f);
            foreach (string talk in TalkNames)
            {
                npc.AddParameter("Talk" + talk, AnimatorControllerParameterType.Trigger);
                npc.AddParameter("Talk" + talk + "HasIntro", AnimatorControllerParameterType.Bool);
                AnimatorState intro = npc.AddState("Talk " + talk + " Intro", 0.5f);
                AnimatorState loop = npc.AddState("Talk " + talk + " Loop", 1f, true);
                // The HasIntro bool splits each trigger between the two any-state transitions.
                // TalkOne with TalkOneHasIntro set enters "Talk One Intro" and then "Talk One
                // Loop"; with it clear, it goes straight to the loop.
                npc.AddAnyStateTransition(intro, new AnimatorCondition(AnimatorConditionMode.If, "Talk" + talk), new AnimatorCondition(AnimatorConditionMode.If, "Talk" + talk + "HasIntro"));
                npc.AddAnyStateTransition(loop, new AnimatorCondition(AnimatorConditionMode.If, "Talk" + talk), new AnimatorCondition(AnimatorConditionMode.IfNot, "Talk" + talk + "HasIntro"));
                intro.AddTransition(loop, true, 1f);
                // Only loop states listen for TalkDone, so an intro always runs into its loop
                // first.
                loop.AddTransition(idle, new AnimatorCondition(AnimatorConditionMode.If, "TalkDone"));
            }
            AnimatorOverrideController marvus = new AnimatorOverrideController(npc) { name = "Marvus Talk" };
            // Only these four clips are replaced; the other talk states keep the base controller's
            // clips. Only names ending in "Loop" loop, so "Talk One Intro" plays once.
            foreach (string clip in new[] { "Talk One Intro", "Talk One Loop", "Talk Two Loop", "Talk Three Loop" })
            {
                marvus[clip] = new AnimationClip { name = "Marvus " + clip, length = 0.8f, isLooping = clip.EndsWith("Loop") };
            }
            return marvus;
        }

        /// <summary>
        /// Returns a new controller on every call, so Marvus and Polypa never share one. Pause
        /// alone moves the brain between Wander and Paused.
        /// </summary>
        static RuntimeAnimatorController BrainController(string name)
        {
            RuntimeAnimatorController brain = new RuntimeAnimatorController { name = name };
            brain.AddParameter("Abort", AnimatorControllerParameterType.Trigger);
            brain.AddParameter("Pause", AnimatorControllerParameterType.Bool);
            AnimatorState wander = brain.AddState("Wander", 1f, true);
            AnimatorState paused = brain.AddState("Paused", 1f, true);
            wander.AddTransition(paused, new AnimatorCondition(AnimatorConditionMode.If, "Pause"));
            paused.AddTransition(wander, new AnimatorCondition(AnimatorConditionMode.IfNot, "Pause"));
            return brain;
        }

        static RuntimeAnimatorController SprinklerController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Sprinkler" };
            controller.AddParameter("Running", AnimatorControllerParameterType.Bool);
            controller.AddParameter("Burst", AnimatorControllerParameterType.Trigger);
            controller.AddParameter("Pressure", AnimatorControllerParameterType.Float);
            controller.AddParameter("Heads", AnimatorControllerParameterType.Int);
            AnimatorState off = controller.AddState("Off", 1f, true);
            AnimatorState spraying = controller.AddState("Spraying", 1f, true);
            AnimatorState burst = controller.AddState("Burst", 0.5f);
            off.AddTransition(spraying, new AnimatorCondition(AnimatorConditionMode.If, "Running"));
            spraying.AddTransition(off, new AnimatorCondition(AnimatorConditionMode.IfNot, "Running"));
            // Burst is reachable only from Spraying and returns there without a condition.
            spraying.AddTransition(burst, new AnimatorCondition(AnimatorConditionMode.If, "Burst"));
            burst.AddTransition(spraying, true, 1f);
            return controller;
        }

        // The lift's ride clip moves the party up as its doors close, by the animation event Unity's clip would hold.
        static RuntimeAnimatorController LiftController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Garden Lift" };
            controller.AddParameter("Ride", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = controller.AddState("Idle", 1f, true);
            AnimatorState ride = controller.AddState("Ride", 2f);
            // The event fires at 1 of the ride's 2 seconds, halfway through.
            ride.clip.events = new[] { new AnimationEvent { time = 1f, functionName = "MoveHeroes", floatParameter = 3f } };
            idle.AddTransition(ride, new AnimatorCondition(AnimatorConditionMode.If, "Ride"));
            ride.AddTransition(idle, true, 1f);
            return controller;
        }

        /// <summary>
        /// The sprite child must already carry an Animator. The footstep relay goes on the sprite's
        /// GameObject because the walk clip's DoEvent events are sent there; the one-shots Animator
        /// goes on the hero root.
        /// </summary>
        static void DressHeroPrefab(Hero hero)
        {
            hero.SpriteTransform.GetComponent<Animator>().runtimeAnimatorController = HeroController();
            UnityEvent footstep = new UnityEvent();
            footstep.AddListener(hero.TriggerFootstep);
            Kit.Add<UnityEventTrigger>(hero.SpriteTransform.gameObject, "trigger", footstep);
            RuntimeAnimatorController oneShots = new RuntimeAnimatorController { name = "Hero One Shots" };
            AnimatorState ready = oneShots.AddState("Ready", 1f, true);
            // Null entries in OneShotAnimation.Trigger are skipped. Every other trigger gets a
            // state of its own name, reachable from any state and returning to Ready without a
            // condition.
            foreach (string trigger in OneShotAnimation.Trigger.Where(t => t != null))
            {
                oneShots.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
                AnimatorState shot = oneShots.AddState(trigger, 1.5f);
                shot.behaviours.Add(Kit.Asset<AnimFinishMessenger>("Anim Finish Messenger", "FireOnExit", true));
                oneShots.AddAnyStateTransition(shot, new AnimatorCondition(AnimatorConditionMode.If, trigger));
                shot.AddTransition(ready, true, 1f);
            }
            hero.gameObject.AddComponent<Animator>().runtimeAnimatorController = oneShots;
        }

        static RuntimeAnimatorController HeroController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Hero" };
            controller.AddParameter("Moving", AnimatorControllerParameterType.Bool);
            controller.AddParameter("Facing", AnimatorControllerParameterType.Int);
            controller.AddParameter("MoveDirection", AnimatorControllerParameterType.Int);
            controller.AddParameter("DisableIdleInterrupt", AnimatorControllerParameterType.Bool);
            controller.AddParameter("IdleInterrupt", AnimatorControllerParameterType.Trigger);
            controller.AddParameter("BlockTalk", AnimatorControllerParameterType.Bool);
            controller.AddParameter("Talk/TalkDone", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = controller.AddState("Idle", 1f, true);
            AnimatorState walk = controller.AddState("Walk", 0.6f, true);
            // Two step events per 0.6 s walk cycle, 0.3 s apart.
            walk.clip.events = new[] { new AnimationEvent { time = 0.15f, functionName = "DoEvent" }, new AnimationEvent { time = 0.45f, functionName = "DoEvent" } };
            AnimatorState talk = controller.AddState("Talk", 1f, true);
            AnimatorState interrupt = controller.AddState("Idle Interrupt", 2f);
            idle.AddTransition(walk, new AnimatorCondition(AnimatorConditionMode.If, "Moving"));
            walk.AddTransition(idle, new AnimatorCondition(AnimatorConditionMode.IfNot, "Moving"));
            // An idle interrupt needs both the trigger and DisableIdleInterrupt clear; with the
            // flag set, the trigger leaves Idle alone.
            idle.AddTransition(interrupt, new AnimatorCondition(AnimatorConditionMode.If, "IdleInterrupt"), new AnimatorCondition(AnimatorConditionMode.IfNot, "DisableIdleInterrupt"));
            interrupt.AddTransition(idle, true, 1f);
            talk.AddTransition(idle, new AnimatorCondition(AnimatorConditionMode.If, "Talk/TalkDone"));
            // There is one Talk/ trigger per emotion name, so a new enum member adds its trigger
            // and any-state transition with no change here. Talk is left only on Talk/TalkDone.
            foreach (string emotion in System.Enum.GetNames(typeof(ConversationHeroEmotions.Emotions)))
            {
                controller.AddParameter("Talk/" + emotion, AnimatorControllerParameterType.Trigger);
                controller.AddAnyStateTransition(talk, new AnimatorCondition(AnimatorConditionMode.If, "Talk/" + emotion));
            }
            return controller;
        }

        // The current state of each layer of an animator, by name.
        public static string StateName(Animator animator)
        {
            // Gives "-" when there is no controller. A layer whose current state matches no listed
            // name yields null, which string.Join writes as an empty string.
            return animator.runtimeAnimatorController == null ? "-" : string.Join(" + ", animator.runtimeAnimatorController.layers.Select((layer, i) =>
                layer.states.Select(s => s.name).FirstOrDefault(n => animator.GetCurrentAnimatorStateInfo(i).IsName(n))));
        }

        /// <summary>
        /// Uses the invariant culture so decimals always use a point. Without a sprite renderer it
        /// stops at name and position, e.g. "Marvus: (4.00, -1.00)". Otherwise the root's Animator
        /// is listed before the sprite's.
        /// </summary>
        public static string Describe(Character character)
        {
            Vector3 position = character.transform.position;
            SpriteRenderer sprite = character.SpriteTransform != null ? character.SpriteTransform.GetComponent<SpriteRenderer>() : null;
            if (sprite == null)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}: ({1:F2}, {2:F2})", character.name, position.x, position.y);
            }
            string states = string.Join(" + ", character.GetComponentsInChildren<Animator>().Select(StateName));
            return string.Format(CultureInfo.InvariantCulture, "{0}: ({1:F2}, {2:F2}) facing {3}, scale {4:F2}, depth {5:F2}, order {6}, {7}{8}", character.name, position.x, position.y,
                character.GetFacing(), character.transform.localScale.y, character.SpriteTransform.localPosition.z, sprite.sortingOrder, states, character.IsMoving() ? ", moving" : "");
        }
    }
}
