// Camera jobs (H1-H5): camera props, close-ups and a popup zoom in the first scene, the "Camera Courtroom" trial-zoom scene, and the helpers they are built with.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Scene name passed as GoToScene by the Courtroom Door hotspot below. It is public, so
        /// code outside this class can also read it.
        /// </summary>
        public const string CameraCourtroom = "Camera Courtroom";

        /// <summary>
        /// Fills the first scene's environment with camera test props. Each hotspot gets a single
        /// Use verb whose outcome canvas holds camera, movement, zoom, fade or scene actions. The
        /// props sit between x -14 and 14. The two close-up roots built at the end of this method
        /// are placed far to the right, at x 40 and 60.
        /// </summary>
        static void BuildCameraContent(Transform environment)
        {
            // This second extents object spans -19.2..19.2 by -5.4..5.4, which is 38.4 by 10.8
            // units and twice the width of the SceneExtents default. The Wide View Sign selects it
            // by this exact GameObject name, so renaming the object breaks that override.
            GameObject wide = Kit.Go("Camera Wide Extents", environment);
            Kit.Add<CameraExtents>(wide, "LowerLeftExtent", Kit.Point("Wide Lower Left", wide.transform, -19.2f, -5.4f), "UpperRightExtent", Kit.Point("Wide Upper Right", wide.transform, 19.2f, 5.4f));
            // These are named anchor points. The Brass Telescope pans to Painted Moon by name, and
            // the window hotspots teleport the Hero to the two window spots by name through
            // CameraKit.Move.
            Kit.Point("Painted Moon", environment, 6f, 3f);
            Kit.Point("East Window Spot", environment, 14f, -2f);
            Kit.Point("West Window Spot", environment, -14f, -2f);

            // Wide View Sign swaps in the wide extents with SnapToHero set. Plain View Sign clears
            // that override again, so the pair toggles between the wide bounds and the scene's own
            // bounds.
            Kit.Hotspot(Kit.Point("Wide View Sign", environment, 1f, -3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Wide View Sign", false, Kit.OutcomeNode("Wide View Sign", 0f, null,
                Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "ExtentOverrideName", "Camera Wide Extents", "SnapToHero", true)))));
            Kit.Hotspot(Kit.Point("Plain View Sign", environment, -1f, -3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Plain View Sign", false, Kit.OutcomeNode("Plain View Sign", 0f, null,
                Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "ClearExtentOverride", true)))));
            // Both windows teleport the Hero to a spot at x 14 or -14. Those spots lie outside the
            // ±9.6 default bounds of the first scene but inside the wide bounds.
            Kit.Hotspot(Kit.Point("East Window", environment, 8f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("East Window", false, Kit.OutcomeNode("East Window", 0f, null,
                Kit.Asset<OutcomeActionMovement>("Movement", "MovementActions", new[] { CameraKit.Move("East Window Spot") })))));
            Kit.Hotspot(Kit.Point("West Window", environment, -8f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("West Window", false, Kit.OutcomeNode("West Window", 0f, null,
                Kit.Asset<OutcomeActionMovement>("Movement", "MovementActions", new[] { CameraKit.Move("West Window Spot") })))));
            // The true flag here and on the Broken Telescope appears only on the multi-node
            // canvases in these files. The nodes pan to Painted Moon over PanTime 1 with
            // PanCameraSize 3, pan back to the Hero, then attach the camera to the Hero again.
            Kit.Hotspot(Kit.Point("Brass Telescope", environment, 3f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Brass Telescope", true,
                Kit.OutcomeNode("Pan To Moon", 0f, null,
                    Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "CameraPanTarget", "Painted Moon", "PanTime", 1f, "PanCameraSize", 3f)),
                Kit.OutcomeNode("Pan Back", 2f, null, Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "CameraPanTarget", "Hero", "PanTime", 1f)),
                Kit.OutcomeNode("Attach", 1.2f, null, Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "AttachToHero", true)))));
            // The first node pans to a target named Andromeda. The second pans back to the Hero
            // with PanTime 0 and a ZoomOffset of half a unit along x.
            Kit.Hotspot(Kit.Point("Broken Telescope", environment, 4f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Broken Telescope", true,
                Kit.OutcomeNode("Pan To Andromeda", 0f, null, Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "CameraPanTarget", "Andromeda", "PanTime", 1f)),
                Kit.OutcomeNode("Pan Back", 1f, null,
                    Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "CameraPanTarget", "Hero", "PanTime", 0f, "ZoomOffset", new Vector3(0.5f, 0f, 0f))))));
            // The ConversationSpeaker goes on the hotspot's own GameObject, so the object that
            // triggers RadioChat also carries a speaker id and text colour.
            Kit.Add<ConversationSpeaker>(Kit.Hotspot(Kit.Point("Old Radio", environment, -4f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Old Radio", false, Kit.OutcomeNode("Old Radio", 0f, null,
                Kit.Asset<OutcomeActionConversation>("Conversation", "ConversationToTrigger", CameraData.RadioChat))))).gameObject,
                "SpeakerId", ConversationSpeaker.SpeakerIdTypes.TEGIRI, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.TEAL);
            // There are three size controls. Magnifier sets a scene size override of 4.5 and Plain
            // Glass clears it. Zoom Lens instead overrides the camera's original size with 4.2.
            // Both values are below the main camera's 5.4 orthographic size, so both show less of
            // the scene.
            Kit.Hotspot(Kit.Point("Magnifier", environment, -5f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Magnifier", false, Kit.OutcomeNode("Magnifier", 0f, null,
                Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "SceneCameraSizeOverride", 4.5f)))));
            Kit.Hotspot(Kit.Point("Plain Glass", environment, -6f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Plain Glass", false, Kit.OutcomeNode("Plain Glass", 0f, null,
                Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "ClearSceneCameraSizeOverride", true)))));
            Kit.Hotspot(Kit.Point("Zoom Lens", environment, -7f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Zoom Lens", false, Kit.OutcomeNode("Zoom Lens", 0f, null,
                Kit.Asset<OutcomeSwitchCameraTarget>("Camera", "OverrideCameraOriginalSize", true, "NewCameraOrthoSize", 4.2f)))));
            BuildRumbleMachine(environment);

            // Desk and safe zoom by ZoomTargetName. These strings must equal the names passed to
            // BuildCloseup at the end of this method, where those objects are created after these
            // hotspots.
            Kit.Hotspot(Kit.Point("Writing Desk", environment, 5f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Writing Desk", false, Kit.OutcomeNode("Writing Desk", 0f, null,
                Kit.Asset<OutcomeActionZoom>("Zoom", "ZoomTargetName", "Writing Desk Closeup")))));
            Kit.Hotspot(Kit.Point("Wall Safe", environment, 7f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Wall Safe", false, Kit.OutcomeNode("Wall Safe", 0f, null,
                Kit.Asset<OutcomeActionZoom>("Zoom", "ZoomTargetName", "Wall Safe Closeup")))));
            // The painting shows its normal sprite in the room. The PopupZoomTarget added to the
            // same object carries the close-up sprite.
            GameObject painting = Kit.Point("Harbor Painting", environment, 0f, 2f);
            painting.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Harbor Painting");
            // Kit.Add returns the new PopupZoomTarget, which is passed straight in as the zoom
            // action's PopupZoom value.
            Kit.Hotspot(painting, true, Kit.Verb("Use", Kit.OutcomeCanvas("Harbor Painting", false, Kit.OutcomeNode("Harbor Painting", 0f, null,
                Kit.Asset<OutcomeActionZoom>("Zoom", "PopupZoom", Kit.Add<PopupZoomTarget>(painting, "PopUpSprite", Kit.Sprite("Harbor Painting Close-up")))))));
            // One node holds two fade actions: FadeOut with duration 0.5 is listed first, then
            // WakeUp with duration 1.
            Kit.Hotspot(Kit.Point("Bunk Bed", environment, -3f, -3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Bunk Bed", false, Kit.OutcomeNode("Bunk Bed", 0f, null,
                Kit.Asset<OutcomeActionFade>("Fade", "TypeOfFade", FadeType.FadeOut, "FadeDuration", 0.5f), Kit.Asset<OutcomeActionFade>("Fade", "TypeOfFade", FadeType.WakeUp, "FadeDuration", 1f)))));
            // Leads to CameraCourtroom, whose only spawn point is keyed to FirstScene as the
            // previous scene.
            Kit.Hotspot(Kit.Point("Courtroom Door", environment, -9f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Courtroom Door", false, Kit.OutcomeNode("Courtroom Door", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", CameraCourtroom)))));

            // The desk close-up sits at x 40 with halfHeight 2, so its extents are at y 2 and -2.
            // The trailing pairs go onto its ZoomTarget: a counter saved while zoomed, DeskVisits
            // on entry, DeskCandle on exit, a message on zoom in, and on zoom out a counter
            // outcome on DeskNotesRead with change type Equals and value 1.
            BuildCloseup("Writing Desk Closeup", 40f, 2f, false,
                "_zoomedSaveCounter", CameraData.DeskZoomed, "_enterCounters", new[] { CameraData.DeskVisits }, "_exitCounters", new[] { CameraData.DeskCandle },
                "OnZoomInOutcome", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Desk Zoom In", false, Kit.OutcomeNode("Desk Zoom In", 0f, null,
                    OutcomeData.Message("Notes cover the desk."))) },
                "OnZoomOutOutcome", OutcomeData.CounterOutcome(CameraData.DeskNotesRead, CounterChangeType.Equals, 1));
            // The safe close-up sits at x 60 with halfHeight 1.5 and the HUD shown. Its back
            // condition tests SafeDialSet greater than 0. The returned object becomes the dial
            // hotspot's parent.
            GameObject safe = BuildCloseup("Wall Safe Closeup", 60f, 1.5f, true,
                "_backConditions", new[] { Kit.Condition(new CounterTest(CameraData.SafeDialSet, ComparisonOp.GreaterThan, 0)) }, "_enterCounters", new[] { CameraData.SafeVisits });
            // The dial's CounterChange names only SafeDialSet and leaves ChangeType at its
            // default. It is the only action in this file that touches that counter.
            Kit.Hotspot(Kit.Point("Wall Safe Dial", safe.transform, 60.5f, 0f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Wall Safe Dial", false, Kit.OutcomeNode("Wall Safe Dial", 0f, null,
                Kit.Asset<OutcomeActionCounters>("Counters", "counterChanges", new[] { new CounterChange { counter = CameraData.SafeDialSet } })))));
        }

        /// <summary>
        /// Creates a scene-root close-up at (x, 0) with a ZoomTarget whose top and bottom extents
        /// are child points at y +halfHeight and -halfHeight. The extra pairs are applied
        /// afterwards with Kit.Set, so a pair naming _topExtent, _bottomExtent or _showHUD replaces
        /// the value set here. The GameObject is returned so callers can hang hotspots on the
        /// close-up.
        /// </summary>
        static GameObject BuildCloseup(string name, float x, float halfHeight, bool showHud, params object[] fields)
        {
            GameObject go = Kit.Go(name);
            go.transform.position = new Vector3(x, 0f, 0f);
            Kit.Add<ZoomTarget>(go, "_topExtent", Kit.Point(name + " Top", go.transform, x, halfHeight).transform, "_bottomExtent", Kit.Point(name + " Bottom", go.transform, x, -halfHeight).transform,
                "_showHUD", showHud);
            Kit.Set(go.GetComponent<ZoomTarget>(), fields);
            return go;
        }

        /// <summary>
        /// Builds an animator controller in code with an Idle state and a Rumbling state. Rumbling
        /// is reachable from any state whenever the Rumble trigger fires, and it has a transition
        /// back to Idle, so each trigger plays one rumble and then settles.
        /// </summary>
        static void BuildRumbleMachine(Transform environment)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Rumble Machine" };
            controller.AddParameter("Rumble", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = controller.AddState("Idle", 1f, true);
            AnimatorState rumbling = controller.AddState("Rumbling", 1.5f);
            // The shake behaviour sits on Rumbling. A delay of 0.5 plus a length of 1 ends at 1.5,
            // the same figure passed when Rumbling was added.
            rumbling.behaviours.Add(Kit.Set(ScriptableObject.CreateInstance<ScreenShakeOnEnter>(), "ShakeMagnitude", 0.3f, "ShakeLength", 1f, "ShakeDelay", 0.5f));
            controller.AddAnyStateTransition(rumbling, new AnimatorCondition(AnimatorConditionMode.If, "Rumble"));
            rumbling.AddTransition(idle, true, 1f);
            // The Use verb animates with the string "Rumble", the same name as the trigger
            // parameter above, so the two must be renamed together. The Animator is then added to
            // the hotspot's own GameObject.
            Interactable machine = Kit.Hotspot(Kit.Point("Rumble Machine", environment, 2f, 1f), true, Kit.Verb("Use", AnimatorData.Animate("Rumble Machine", "Rumble")));
            machine.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
        }

        /// <summary>
        /// Builds the courtroom scene with a TrialManager on the scene manager's object, hand-made
        /// extents of 19.2 by 10.8 (the same size as the SceneExtents default), two speakers, two
        /// trial zoom stands and a gavel.
        /// </summary>
        static void BuildCameraCourtroom()
        {
            GameObject managerGo = Kit.Go("Scene Manager");
            managerGo.AddComponent<TrialManager>();
            GameObject environment = Kit.Go("Courtroom");
            GameObject spawn = Kit.Point("Spawn From First Scene", environment.transform, -2f, -2f);
            GameObject extents = Kit.Go("Courtroom Extents", environment.transform);
            CameraExtents courtExtents = Kit.Add<CameraExtents>(extents, "LowerLeftExtent", Kit.Point("Court Lower Left", extents.transform, -9.6f, -5.4f), "UpperRightExtent", Kit.Point("Court Upper Right", extents.transform, 9.6f, 5.4f));
            // Empty crowd object, handed to the Witness Stand zoom as the object to hide. The
            // prosecution stand gets null instead.
            GameObject crowd = Kit.Go("Gallery Crowd", environment.transform);
            Kit.Add<ConversationSpeaker>(Kit.Point("Charun", environment.transform, -6f, -1f), "SpeakerId", ConversationSpeaker.SpeakerIdTypes.CHARUN, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.BRONZE);
            Kit.Add<ConversationSpeaker>(Kit.Point("Zebede", environment.transform, 6f, 0f), "SpeakerId", ConversationSpeaker.SpeakerIdTypes.ZEBEDE, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.GOLD);
            // Each stand's AssignedSpeakers holds the id of the speaker placed at the same x: -6
            // for the witness and 6 for the prosecution. Witness extents come from y 0±2, giving 2
            // and -2; prosecution extents come from y 1±3, giving 4 and -2.
            BuildTrialZoom("Witness Stand", environment.transform, TrialZoom.TrialZoomTargets.Witness, -6f, 0f, 2f, crowd, ConversationSpeaker.SpeakerIdTypes.CHARUN);
            BuildTrialZoom("Prosecution Bench", environment.transform, TrialZoom.TrialZoomTargets.Prosecution, 6f, 1f, 3f, null, ConversationSpeaker.SpeakerIdTypes.ZEBEDE);
            // The gavel's single node lists a trial zoom to the Witness target first, then the
            // Hearing conversation.
            Kit.Hotspot(Kit.Point("Gavel", environment.transform, 0f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Gavel", false, Kit.OutcomeNode("Gavel", 0f, null,
                Kit.Asset<OutcomeActionTrial>("Trial", "TrialZoomTarget", TrialZoom.TrialZoomTargets.Witness),
                Kit.Asset<OutcomeActionConversation>("Conversation", "ConversationToTrigger", CameraData.Hearing)))));

            // The manager is added last, once the spawn point and extents exist. Its spawn array
            // has one entry, for arrivals from FirstScene at (-2, -2) facing right.
            GameSceneManager(managerGo, environment, courtExtents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = spawn.transform, Facing = Facing.Right } });
        }

        /// <summary>
        /// Places a stand point at (x, y) with a TrialZoom. The TrialZoom gets an inactive
        /// spotlight child, top and bottom extent points halfHeight above and below y, the object
        /// to hide (null is passed for the prosecution) and a one-element speaker list.
        /// </summary>
        static void BuildTrialZoom(string name, Transform parent, TrialZoom.TrialZoomTargets target, float x, float y, float halfHeight, GameObject hide, ConversationSpeaker.SpeakerIdTypes speaker)
        {
            GameObject go = Kit.Point(name, parent, x, y);
            Kit.Add<TrialZoom>(go, "Target", target, "ObjectToHide", hide, "ObjectToShow", Kit.Go(name + " Spotlight", go.transform, false),
                "TopExtent", Kit.Point(name + " Top", go.transform, x, y + halfHeight).transform, "BottomExtent", Kit.Point(name + " Bottom", go.transform, x, y - halfHeight).transform,
                "AssignedSpeakers", new List<ConversationSpeaker.SpeakerIdTypes> { speaker });
        }

        /// <summary>
        /// Builds a conversation window as an asset between Engine.BeginAssets and EndAssets. The
        /// root carries ConversationUi. The dialog child gets an Animator whose controller has an
        /// Idle state and three bool parameters. The dialog also holds player, NPC and nameplate
        /// lines, a footnote and an options object. textSize, when given, resizes all three lines'
        /// text, and nextLine is the advance button's name.
        /// </summary>
        public static ConversationUi BuildConversationWindow(string prefix, string nextLine, Vector2? textSize = null)
        {
            Engine.BeginAssets();
            GameObject root = Kit.Ui(prefix + " Conversation", null);
            GameObject dialog = Kit.Ui(prefix + " Dialog", root.transform);
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = prefix + " Conversation" };
            controller.AddState("Idle", 1f, true);
            foreach (string parameter in new[] { "IsTalking", "IsTalkingFast", "ShowChoices" })
            {
                controller.AddParameter(parameter, AnimatorControllerParameterType.Bool);
            }
            Animator animator = dialog.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            dialog.AddComponent<ConversationUIAnimHelper>();
            // The footnote starts inactive. Its text and background image are wrapped in a
            // ConversationUIFootnote inside the Kit.Set below.
            GameObject footnote = Kit.Ui(prefix + " Footnote", dialog.transform, false);
            // ui must exist before the Kit.Set call, because the advance button's click handler is
            // ui's own OnAdvanceLineClick.
            ConversationUi ui = root.AddComponent<ConversationUi>();
            Kit.Set(ui,
                "PlayerUILine", CameraKit.Line(prefix + " Player Line", dialog.transform, textSize),
                "NPCUILine", CameraKit.Line(prefix + " NPC Line", dialog.transform, textSize),
                "Nameplate", CameraKit.Line(prefix + " Nameplate", dialog.transform, textSize),
                "FootnoteUI", Kit.Add<ConversationUIFootnote>(footnote, "Content", Kit.Text(prefix + " Footnote Text", footnote.transform), "BackgroundImage", footnote.AddComponent<UnityEngine.UI.Image>()),
                "OptionsParent", Kit.Ui(prefix + " Options", dialog.transform, false),
                "DialogParent", dialog,
                "ConversationAnimator", animator,
                "AdvanceLineButton", Kit.Button(nextLine, root.transform, null, ui.OnAdvanceLineClick));
            Engine.EndAssets();
            return ui;
        }
    }

    /// <summary>
    /// Small builders the scene jobs use: a hero teleport action and a conversation line.
    /// </summary>
    public static class CameraKit
    {
        /// <summary>
        /// Makes a MovementAction that teleports the object named Hero to the destination named
        /// target. The window hotspots pass their spot names here.
        /// </summary>
        public static MovementAction Move(string target)
        {
            return Kit.Set(new MovementAction(), "_object", "Hero", "_targetDestination", target, "_teleportMove", true, "_anim", "");
        }

        /// <summary>
        /// Creates a UI object with a text child and a background Image on itself, wrapped in a
        /// ConversationUiLine.
        /// </summary>
        public static ConversationUiLine Line(string name, Transform parent, Vector2? textSize = null)
        {
            GameObject go = Kit.Ui(name, parent);
            TMPro.TextMeshProUGUI text = Kit.Text(name + " Text", go.transform);
            // A null textSize keeps the size Kit.Text gave the text; otherwise the text's
            // RectTransform sizeDelta is set to the given value.
            if (textSize != null)
            {
                ((RectTransform)text.transform).sizeDelta = textSize.Value;
            }
            return Kit.Add<ConversationUiLine>(go, "Content", text, "BackgroundImage", go.AddComponent<UnityEngine.UI.Image>());
        }
    }
}
