// The animator stage (jobs L1, L2): props whose animator controllers hold the game's StateMachineBehaviours, the objects they work on, and the every-frame and animation-event helpers.
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registered in Register and used as the target of the stage door's change-scene action.
        /// </summary>
        public const string AnimatorStage = "Animator Stage";

        /// <summary>
        /// Puts a door into the environment its caller passes. The door's Use verb changes to
        /// AnimatorStage, at point (7, -2).
        /// </summary>
        static void BuildAnimatorStageDoor(Transform environment)
        {
            Kit.Hotspot(Kit.Point("Stage Door", environment, 7f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("To The Stage", false, Kit.OutcomeNode("Go", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", AnimatorStage)))));
        }

        /// <summary>
        /// Builds the whole stage in order: environment and exits, the animated props, the objects
        /// their behaviours act on, the UI canvas, the sound overlay, and last the scene manager
        /// with its spawn point.
        /// </summary>
        static void BuildAnimatorStage()
        {
            GameObject sceneManager = Kit.Go("Scene Manager");
            GameObject environment = Kit.Go("Environment");
            Transform env = environment.transform;
            GameObject entrance = Kit.Point("Stage Entrance", env, -2f, -2f);
            // The extents come from the environment, with 19.2 passed in.
            CameraExtents extents = SceneExtents(env, 19.2f);
            Walkable("Stage Floor", env, new Vector2(-9f, -5f), new Vector2(9f, 1f));
            // The way back to FirstScene, matching the spawn point registered for arrivals from
            // FirstScene at the end of this method.
            Kit.Hotspot(Kit.Point("Joey Room Door", env, 8f, -3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Back To Joey", false, Kit.OutcomeNode("Go", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", FirstScene)))));

            // StageProp's default trigger is "Use", so each prop made without a trigger argument
            // gets a Use verb that fires "Use" on its own animator.
            StageProp("Stage Lamp", env, new Vector3(-8f, 2f, 0f), AnimatorData.Lamp());
            StageProp("Stage Curtain", env, new Vector3(-6f, 2f, 0f), AnimatorData.Curtain());
            StageProp("Stage Crane", env, new Vector3(-4f, 2f, 0f), AnimatorData.Crane());
            Kit.Add<Camera>(Kit.Go("Monitor Camera", env), "orthographicSize", 5.4f);

            StageProp("Stage Radio", env, new Vector3(-2f, 2f, 0f), AnimatorData.Radio());
            // Tagged "SFX" so that SoundOverlay's scene sfx line lists this source while it plays.
            GameObject radioStatic = Kit.Go("Radio Static", env);
            radioStatic.tag = "SFX";
            radioStatic.AddComponent<AudioSource>().clip = AnimatorData.Static;

            StageProp("Stage Fuse", env, new Vector3(0f, 2f, 0f), AnimatorData.Fuse());
            // Two VFX objects with delays of 0 and 0.25.
            StageVfx("Stage Sparks", env, new Vector3(0f, 3.5f, 0f), 0f);
            StageVfx("Stage Smoke", env, new Vector3(1f, 3.5f, 0f), 0.25f);

            // Copies the Mirror controller and swaps its "Reflect" clip for a two-second looping
            // clip. The wardrobe's controller is built with this override and the Costume
            // controller.
            AnimatorOverrideController mirror = new AnimatorOverrideController(AnimatorData.Mirror()) { name = "Mirror Haunted" };
            mirror["Reflect"] = new AnimationClip { name = "Reflect Ghost", length = 2f, isLooping = true };
            GameObject wardrobe = StageProp("Stage Wardrobe", env, new Vector3(2f, 2f, 0f), AnimatorData.Wardrobe(mirror, AnimatorData.Costume()));
            // The coat is a child of the wardrobe, and its renderer starts disabled.
            GameObject coat = Kit.Go("Wardrobe Coat", wardrobe.transform);
            coat.AddComponent<SpriteRenderer>().enabled = false;
            // The ghost sits apart from the wardrobe at (2, 1), and its renderer has sortingOrder
            // 2.
            GameObject ghost = Kit.Go("Wardrobe Ghost", env, false);
            ghost.transform.position = new Vector3(2f, 1f, 0f);
            ghost.AddComponent<SpriteRenderer>().sortingOrder = 2;
            ghost.AddComponent<DisableRendererOnStart>();
            // The footlights are made inactive at build time, so the Curtain Call hotspot added to
            // them sits on an inactive object.
            GameObject footlights = Kit.Point("Stage Footlights", env, 6f, -1f);
            footlights.SetActive(false);
            // Unlike the other canvases, this one passes true as its second argument. Its four
            // nodes run in order: trigger Wave on "Joey Sprite", message, trigger Bow, message.
            Kit.Hotspot(footlights, true, Kit.Verb("Use", Kit.OutcomeCanvas("Curtain Call", true, AnimatorData.TriggerNode("Joey Sprite", "Wave", true), Kit.OutcomeNode("Waved", 0f, null, OutcomeData.Message("Joey waves to the empty seats.")),
                AnimatorData.TriggerNode("Joey Sprite", "Bow", true), Kit.OutcomeNode("Bowed", 0f, null, OutcomeData.Message("Joey takes a bow.")))));
            // A null trigger makes StageProp skip the hotspot, so the mirror has no Use verb.
            StageProp("Stage Mirror", env, new Vector3(4f, 2f, 0f), AnimatorData.Mirror(), null);

            StageProp("Stage Switchboard", env, new Vector3(6f, 2f, 0f), AnimatorData.Switchboard());
            // The bell's verb fires "Hush"; the gong's SetTriggerFromKeyFrame fires "Ring" on this
            // same object, found by its name "Stage Bell".
            StageProp("Stage Bell", env, new Vector3(8f, 2f, 0f), AnimatorData.Bell(), "Hush");
            StageProp("Stage Pigeon", env, new Vector3(-8f, -1f, 0f), AnimatorData.Pigeon());

            GameObject gong = StageProp("Stage Gong", env, new Vector3(-6f, -1f, 0f), AnimatorData.Gong());
            // Created under the gong with false passed; the showRipple listener below calls
            // SetActive(true) on it.
            GameObject ripple = Kit.Go("Gong Ripple", gong.transform, false);
            ripple.AddComponent<SpriteRenderer>();
            // global:: picks the EventTrigger declared outside any namespace. ThingToTrigger
            // increments "Stage Gong Triggered", and the named strings "Begin" and "End" each
            // increment their own counter. These three counters are also in this scene's sound
            // overlay list.
            Kit.Add<global::EventTrigger>(gong, "ThingToTrigger", OutcomeData.CounterOutcome(GameData.Counter("Stage Gong Triggered"), CounterChangeType.Increment, 0), "stringToOutcomes", new System.Collections.Generic.List<StringToOutcome>
            {
                Kit.Set(new StringToOutcome { _Name = "Begin" }, "_outcome", OutcomeData.CounterOutcome(GameData.Counter("Stage Gong Begun"), CounterChangeType.Increment, 0)),
                Kit.Set(new StringToOutcome { _Name = "End" }, "_outcome", OutcomeData.CounterOutcome(GameData.Counter("Stage Gong Ended"), CounterChangeType.Increment, 0))
            });
            // Reads the Animator that StageProp added to the gong, so this must follow the
            // StageProp call. The animator parameter is "Speed" and the maximum is 3.
            Kit.Add<AnimChangePlaybackSpeed>(gong, "AnimatorToChange", gong.GetComponent<Animator>(), "AnimatorParamName", "Speed", "MaxSpeed", 3f);
            UnityEvent showRipple = new UnityEvent();
            showRipple.AddListener(() => ripple.SetActive(true));
            Kit.Add<UnityEventTrigger>(gong, "trigger", showRipple);
            // The SpriteRenderer here is likewise the one StageProp added.
            Kit.Add<AnimChangeSortingLayer>(gong, "SpriteToChange", gong.GetComponent<SpriteRenderer>());
            Kit.Add<SetTriggerFromKeyFrame>(gong, "objectName", "Stage Bell", "triggerName", "Ring");

            GameObject cart = StageProp("Stage Cart", env, new Vector3(-2f, -3f, 0f), AnimatorData.Cart());
            // The cart gets a PolyNavAgent with maxSpeed 4. "Cart Stop" is placed at (4, -3), on
            // the cart's row.
            Kit.Add<PolyNavAgent>(cart, "maxSpeed", 4f);
            Kit.Go("Cart Stop", env).transform.position = new Vector3(4f, -3f, 0f);
            GameObject flag = Kit.Go("Cart Flag", env);
            flag.transform.position = new Vector3(-2f, -2f, 0f);
            flag.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Cart Flag");
            Kit.Go("Flag Pole", env).transform.position = new Vector3(4f, -1f, 0f);

            GameObject crate = Kit.Go("Stage Crate", env);
            crate.transform.position = new Vector3(0f, -1.5f, 0f);
            // The AddComponent calls inside the array both add the renderers and pass them in, so
            // the crate and its lid share one adjuster with a y-axis factor of 0.5.
            Kit.Add<SpriteOrderAdjuster>(crate, "yPos", crate.transform, "yAxisAdjuster", 0.5f, "sprites", new[] { crate.AddComponent<SpriteRenderer>(), Kit.Go("Crate Lid", crate.transform).AddComponent<SpriteRenderer>() });
            GameObject pillar = Kit.Go("Stage Pillar", env);
            pillar.transform.position = new Vector3(2f, -1f, 0f);
            pillar.AddComponent<SpriteRenderer>();
            // The swap point is -1 on y, with the values 10 and -10 passed for lower and upper.
            Kit.Add<SpriteOrderSwap>(pillar, "swapPoint", -1f, "lowerValue", 10, "upperValue", -10);
            GameObject backdrop = Kit.Go("Stage Backdrop", env);
            backdrop.transform.position = new Vector3(0f, 0f, 5f);
            backdrop.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Stage Backdrop");
            // Moves 2 on x and 0 on y per tick, over an x length of 4. The clouds below are given
            // only an x step of 0.1.
            Kit.Add<BGMover>(backdrop, "XDistPerTick", 2f, "YDistPerTick", 0f, "XLength", 4f);
            Kit.Add<BGMoverWithAutoSetup>(Kit.Go("Stage Clouds", env), "XDistPerTick", 0.1f);
            // The mop has DecalDetection. The splat is tagged "Decal" with a Collider, while the
            // puddle has a Collider and no tag.
            Kit.Add<DecalDetection>(Kit.Go("Stage Mop", env));
            GameObject splat = Kit.Go("Paint Splat", env);
            splat.tag = "Decal";
            splat.AddComponent<Collider>();
            splat.AddComponent<SpriteRenderer>();
            GameObject puddle = Kit.Go("Puddle", env);
            puddle.AddComponent<Collider>();

            // BuildStageCanvas looks up "Stage Curtain" by name, so it must run after the curtain
            // prop exists.
            BuildStageCanvas();
            BuildSoundOverlay("Stage Lamp Uses", "Stage Lamp Lit", "Stage Gong Begun", "Stage Gong Rung", "Stage Gong Ended", "Stage Gong Triggered", "Stage Gong Left");

            // Arrivals from FirstScene start at the stage entrance (-2, -2), facing right.
            GameSceneManager(sceneManager, environment, extents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = entrance.transform, Facing = Facing.Right } });
        }

        /// <summary>
        /// Returns the object so callers can add more components to it. A null trigger leaves it
        /// without a hotspot; every prop is tagged "Prop" and gets a sprite of its own name, an
        /// Animator holding controller, and a BoxCollider2D.
        /// </summary>
        static GameObject StageProp(string name, Transform parent, Vector3 position, RuntimeAnimatorController controller, string trigger = "Use")
        {
            GameObject go = Kit.Go(name, parent);
            go.transform.position = position;
            if (trigger != null)
            {
                Kit.Hotspot(go, true, Kit.Verb("Use", AnimatorData.Animate(name, trigger)));
            }
            go.tag = "Prop";
            go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
            go.AddComponent<Animator>().runtimeAnimatorController = controller;
            go.AddComponent<BoxCollider2D>();
            return go;
        }

        /// <summary>
        /// Sets the VFX delay, hides the renderer, and gives the animator a controller named after
        /// the object.
        /// </summary>
        static void StageVfx(string name, Transform parent, Vector3 position, float delay)
        {
            GameObject go = Kit.Go(name, parent);
            go.transform.position = position;
            Kit.Add<VFX>(go, "_vfxDelay", delay);
            go.GetComponent<SpriteRenderer>().enabled = false;
            go.GetComponent<Animator>().runtimeAnimatorController = AnimatorData.Vfx(name);
        }

        /// <summary>
        /// A screen-space overlay canvas holding the sign, the curtain cord, the programme, the
        /// guestbook and, only when none is found, a header.
        /// </summary>
        static void BuildStageCanvas()
        {
            GameObject canvas = Kit.Ui("Stage Canvas", null);
            Kit.Add<Canvas>(canvas, "renderMode", RenderMode.ScreenSpaceOverlay);
            GameObject sign = Kit.Ui("Stage Sign", canvas.transform);
            Text signText = sign.AddComponent<Text>();
            signText.text = "Now showing: the animator stage";
            signText.fontSize = 20;
            Kit.Add<LayoutElement>(sign, "minHeight", 40f);
            Kit.Add<AllCapsText>(sign);
            // Width follows the preferred size up to 200, and height the minimum size, which the
            // LayoutElement sets to 40.
            Kit.Add<MultiAxisContentSizeFitter>(sign, "m_HorizontalFit", MultiAxisContentSizeFitter.FitMode.PreferredSize, "m_VerticalFit", MultiAxisContentSizeFitter.FitMode.MinSize, "m_maxWidth", 200f);
            // The collider's size of 200 by 40 matches the sign's width cap and minimum height.
            Kit.Add<BoxCollider2D>(sign, "size", new Vector2(200f, 40f));
            sign.AddComponent<Collider2DRaycastFilter>();

            GameObject cord = Kit.Ui("Curtain Cord", canvas.transform);
            ((RectTransform)cord.transform).anchoredPosition = new Vector2(-600f, 0f);
            cord.AddComponent<Image>();
            Kit.Add<BoxCollider2D>(cord, "size", new Vector2(20f, 200f));
            cord.AddComponent<Collider2DRaycastFilter>();
            // Finding the curtain needs it already built. Clicking the cord sets "Use", the same
            // trigger as the curtain's hotspot verb.
            Animator curtain = GameObject.Find("Stage Curtain").GetComponent<Animator>();
            cord.AddComponent<Button>().onClick.AddListener(() => curtain.SetTrigger("Use"));

            GameObject program = Kit.Ui("Stage Program", canvas.transform);
            program.AddComponent<Image>();
            Text label = Kit.Ui("Stage Program Label", program.transform).AddComponent<Text>();
            label.text = "Programme";
            // The programme text is white normally and (1, 0.8, 0.2) when highlighted.
            Kit.Add<HighlightText>(program, "normalColor", Color.white, "highlightedColor", new Color(1f, 0.8f, 0.2f));

            GameObject guestbook = Kit.Ui("Stage Guestbook", canvas.transform);
            InputField field = guestbook.AddComponent<InputField>();
            field.textComponent = Kit.Ui("Stage Guestbook Text", guestbook.transform).AddComponent<Text>();
            // The caret helper sits on the input field's own object.
            guestbook.AddComponent<DisplayInputFieldCaret>();

            // Adds a "HeaderMessage" object only when Find returns null, so this scene never makes
            // a second one. Its UIHeader gets three Text lines.
            if (GameObject.Find("HeaderMessage") == null)
            {
                GameObject header = Kit.Ui("HeaderMessage", canvas.transform);
                Text[] lines = { Kit.Ui("Header Line 1", header.transform).AddComponent<Text>(), Kit.Ui("Header Line 2", header.transform).AddComponent<Text>(), Kit.Ui("Header Line 3", header.transform).AddComponent<Text>() };
                Kit.Add<UIHeader>(header, "_lines", lines);
            }
        }
    }
}
