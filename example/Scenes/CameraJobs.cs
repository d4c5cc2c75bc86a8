// Camera jobs (H1-H5): camera props, close-ups and a popup zoom in the first scene, the "Camera Courtroom" trial-zoom scene, and the helpers they are built with.
using System.Collections.Generic;
using AdventureCore;
using NodeEditorFramework;
using UnityEngine;

namespace AdventureHost
{
    public static partial class Scenes
    {
        public const string CameraCourtroom = "Camera Courtroom";

        static void BuildCameraContent(Transform environment)
        {
            GameObject wide = Kit.Go("Camera Wide Extents", environment);
            Kit.Add<CameraExtents>(wide, "LowerLeftExtent", CameraKit.Point("Wide Lower Left", wide.transform, -19.2f, -5.4f), "UpperRightExtent", CameraKit.Point("Wide Upper Right", wide.transform, 19.2f, 5.4f));
            CameraKit.Point("Painted Moon", environment, 6f, 3f);
            CameraKit.Point("East Window Spot", environment, 14f, -2f);
            CameraKit.Point("West Window Spot", environment, -14f, -2f);

            CameraKit.Thing("Wide View Sign", environment, 1f, -3f, CameraKit.Action<OutcomeSwitchCameraTarget>("ExtentOverrideName", "Camera Wide Extents", "SnapToHero", true));
            CameraKit.Thing("Plain View Sign", environment, -1f, -3f, CameraKit.Action<OutcomeSwitchCameraTarget>("ClearExtentOverride", true));
            CameraKit.Thing("East Window", environment, 8f, -1f, CameraKit.Action<OutcomeActionMovement>("MovementActions", new[] { CameraKit.Move("East Window Spot") }));
            CameraKit.Thing("West Window", environment, -8f, -1f, CameraKit.Action<OutcomeActionMovement>("MovementActions", new[] { CameraKit.Move("West Window Spot") }));
            CameraKit.Thing("Brass Telescope", environment, 3f, -1f, CameraKit.Chain(
                CameraKit.Node(0f, CameraKit.Action<OutcomeSwitchCameraTarget>("CameraPanTarget", "Painted Moon", "PanTime", 1f, "PanCameraSize", 3f)),
                CameraKit.Node(2f, CameraKit.Action<OutcomeSwitchCameraTarget>("CameraPanTarget", "Hero", "PanTime", 1f)),
                CameraKit.Node(1.2f, CameraKit.Action<OutcomeSwitchCameraTarget>("AttachToHero", true))));
            CameraKit.Thing("Broken Telescope", environment, 4f, -1f, CameraKit.Chain(
                CameraKit.Node(0f, CameraKit.Action<OutcomeSwitchCameraTarget>("CameraPanTarget", "Andromeda", "PanTime", 1f)),
                CameraKit.Node(1f, CameraKit.Action<OutcomeSwitchCameraTarget>("CameraPanTarget", "Hero", "PanTime", 0f, "ZoomOffset", new Vector3(0.5f, 0f, 0f)))));
            Kit.Add<ConversationSpeaker>(CameraKit.Thing("Old Radio", environment, -4f, -1f, CameraKit.Action<OutcomeActionConversation>("ConversationToTrigger", CameraData.RadioChat)).gameObject,
                "SpeakerId", ConversationSpeaker.SpeakerIdTypes.TEGIRI, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.TEAL);
            CameraKit.Thing("Magnifier", environment, -5f, -1f, CameraKit.Action<OutcomeSwitchCameraTarget>("SceneCameraSizeOverride", 4.5f));
            CameraKit.Thing("Plain Glass", environment, -6f, -1f, CameraKit.Action<OutcomeSwitchCameraTarget>("ClearSceneCameraSizeOverride", true));
            CameraKit.Thing("Zoom Lens", environment, -7f, -1f, CameraKit.Action<OutcomeSwitchCameraTarget>("OverrideCameraOriginalSize", true, "NewCameraOrthoSize", 4.2f));
            BuildRumbleMachine(environment);

            CameraKit.Thing("Writing Desk", environment, 5f, -2f, CameraKit.Action<OutcomeActionZoom>("ZoomTargetName", "Writing Desk Closeup"));
            CameraKit.Thing("Wall Safe", environment, 7f, -2f, CameraKit.Action<OutcomeActionZoom>("ZoomTargetName", "Wall Safe Closeup"));
            GameObject painting = CameraKit.Point("Harbor Painting", environment, 0f, 2f);
            painting.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Harbor Painting");
            CameraKit.Hotspot(painting, CameraKit.Action<OutcomeActionZoom>("PopupZoom", Kit.Add<PopupZoomTarget>(painting, "PopUpSprite", Kit.Sprite("Harbor Painting Close-up"))));
            CameraKit.Thing("Bunk Bed", environment, -3f, -3f, CameraKit.Action<OutcomeActionFade>("TypeOfFade", FadeType.FadeOut, "FadeDuration", 0.5f), CameraKit.Action<OutcomeActionFade>("TypeOfFade", FadeType.WakeUp, "FadeDuration", 1f));
            CameraKit.Thing("Courtroom Door", environment, -9f, -2f, CameraKit.Action<OutcomeActionChangeScene>("GoToScene", CameraCourtroom));

            BuildCloseup("Writing Desk Closeup", 40f, 2f, false,
                "_zoomedSaveCounter", CameraData.DeskZoomed, "_enterCounters", new[] { CameraData.DeskVisits }, "_exitCounters", new[] { CameraData.DeskCandle },
                "OnZoomInOutcome", CameraKit.Sequence(CameraKit.Action<OutcomeActionMessage>("Messages", new[] { "Notes cover the desk." })),
                "OnZoomOutOutcome", CameraKit.Sequence(CameraKit.Action<OutcomeActionCounters>("counterChanges", new[] { new CounterChange { counter = CameraData.DeskNotesRead, ChangeType = CounterChangeType.Equals, Value = 1 } })));
            GameObject safe = BuildCloseup("Wall Safe Closeup", 60f, 1.5f, true,
                "_backConditions", new[] { OutcomeData.When(new CounterTest(CameraData.SafeDialSet, ComparisonOp.GreaterThan, 0)) }, "_enterCounters", new[] { CameraData.SafeVisits });
            CameraKit.Thing("Wall Safe Dial", safe.transform, 60.5f, 0f, CameraKit.Action<OutcomeActionCounters>("counterChanges", new[] { new CounterChange { counter = CameraData.SafeDialSet } }));
        }

        static GameObject BuildCloseup(string name, float x, float halfHeight, bool showHud, params object[] fields)
        {
            GameObject go = Kit.Go(name);
            go.transform.position = new Vector3(x, 0f, 0f);
            Kit.Add<ZoomTarget>(go, "_topExtent", CameraKit.Point(name + " Top", go.transform, x, halfHeight).transform, "_bottomExtent", CameraKit.Point(name + " Bottom", go.transform, x, -halfHeight).transform,
                "_showHUD", showHud);
            Kit.Set(go.GetComponent<ZoomTarget>(), fields);
            return go;
        }

        static void BuildRumbleMachine(Transform environment)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Rumble Machine" };
            controller.AddParameter("Rumble", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = controller.AddState("Idle", 1f, true);
            AnimatorState rumbling = controller.AddState("Rumbling", 1.5f);
            rumbling.behaviours.Add(Kit.Set(ScriptableObject.CreateInstance<ScreenShakeOnEnter>(), "ShakeMagnitude", 0.3f, "ShakeLength", 1f, "ShakeDelay", 0.5f));
            controller.AddAnyStateTransition(rumbling, new AnimatorCondition(AnimatorConditionMode.If, "Rumble"));
            rumbling.AddTransition(idle, true, 1f);
            Interactable machine = CameraKit.Thing("Rumble Machine", environment, 2f, 1f, CameraKit.Action<OutcomeActionAnimation>("AnimParams",
                new[] { new AnimParamSet { ObjectName = "Rumble Machine", ParamName = "Rumble", Type = AnimatorControllerParameterType.Trigger } }));
            machine.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
        }

        static void BuildCameraCourtroom()
        {
            GameObject managerGo = Kit.Go("Scene Manager");
            managerGo.AddComponent<TrialManager>();
            GameObject environment = Kit.Go("Courtroom");
            GameObject spawn = CameraKit.Point("Spawn From First Scene", environment.transform, -2f, -2f);
            GameObject extents = Kit.Go("Courtroom Extents", environment.transform);
            CameraExtents courtExtents = Kit.Add<CameraExtents>(extents, "LowerLeftExtent", CameraKit.Point("Court Lower Left", extents.transform, -9.6f, -5.4f), "UpperRightExtent", CameraKit.Point("Court Upper Right", extents.transform, 9.6f, 5.4f));
            GameObject crowd = Kit.Go("Gallery Crowd", environment.transform);
            Kit.Add<ConversationSpeaker>(CameraKit.Point("Charun", environment.transform, -6f, -1f), "SpeakerId", ConversationSpeaker.SpeakerIdTypes.CHARUN, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.BRONZE);
            Kit.Add<ConversationSpeaker>(CameraKit.Point("Zebede", environment.transform, 6f, 0f), "SpeakerId", ConversationSpeaker.SpeakerIdTypes.ZEBEDE, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.GOLD);
            BuildTrialZoom("Witness Stand", environment.transform, TrialZoom.TrialZoomTargets.Witness, -6f, 0f, 2f, crowd, ConversationSpeaker.SpeakerIdTypes.CHARUN);
            BuildTrialZoom("Prosecution Bench", environment.transform, TrialZoom.TrialZoomTargets.Prosecution, 6f, 1f, 3f, null, ConversationSpeaker.SpeakerIdTypes.ZEBEDE);
            CameraKit.Thing("Gavel", environment.transform, 0f, -1f, CameraKit.Action<OutcomeActionTrial>("TrialZoomTarget", TrialZoom.TrialZoomTargets.Witness),
                CameraKit.Action<OutcomeActionConversation>("ConversationToTrigger", CameraData.Hearing));

            GameSceneManager(managerGo, environment, courtExtents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = spawn.transform, Facing = Facing.Right } });
        }

        static void BuildTrialZoom(string name, Transform parent, TrialZoom.TrialZoomTargets target, float x, float y, float halfHeight, GameObject hide, ConversationSpeaker.SpeakerIdTypes speaker)
        {
            GameObject go = CameraKit.Point(name, parent, x, y);
            Kit.Add<TrialZoom>(go, "Target", target, "ObjectToHide", hide, "ObjectToShow", Kit.Go(name + " Spotlight", go.transform, false),
                "TopExtent", CameraKit.Point(name + " Top", go.transform, x, y + halfHeight).transform, "BottomExtent", CameraKit.Point(name + " Bottom", go.transform, x, y - halfHeight).transform,
                "AssignedSpeakers", new List<ConversationSpeaker.SpeakerIdTypes> { speaker });
        }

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
            GameObject footnote = Kit.Ui(prefix + " Footnote", dialog.transform, false);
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

    public static class CameraKit
    {
        public static GameObject Point(string name, Transform parent, float x, float y)
        {
            GameObject go = Kit.Go(name, parent);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        public static Interactable Thing(string name, Transform parent, float x, float y, params OutcomeActionBase[] actions)
        {
            return Hotspot(Point(name, parent, x, y), Sequence(actions));
        }

        public static Interactable Thing(string name, Transform parent, float x, float y, OutcomeSequence outcome)
        {
            return Hotspot(Point(name, parent, x, y), outcome);
        }

        public static Interactable Hotspot(GameObject go, params OutcomeActionBase[] actions)
        {
            return Hotspot(go, Sequence(actions));
        }

        public static Interactable Hotspot(GameObject go, OutcomeSequence outcome)
        {
            Verb verb = Kit.Set(new Verb("Use"), "_mustApproach", false, "_outcome", outcome);
            return Kit.Add<Interactable>(go, "_bypassMenu", true, "_verbs", new[] { verb });
        }

        public static T Action<T>(params object[] fields) where T : OutcomeActionBase
        {
            return Kit.Asset<T>(typeof(T).Name, fields);
        }

        public static MovementAction Move(string target)
        {
            return Kit.Set(new MovementAction(), "_object", "Hero", "_targetDestination", target, "_teleportMove", true, "_anim", "");
        }

        public static OutcomeBase Node(float startDelay, params OutcomeActionBase[] actions)
        {
            OutcomeBase node = ScriptableObject.CreateInstance<OutcomeBase>();
            node.name = OutcomeBase.ID;
            node.StartDelay = startDelay;
            node.ActionsList.AddRange(actions);
            return node;
        }

        public static OutcomeSequence Sequence(params OutcomeActionBase[] actions)
        {
            return Chain(Node(0f, actions));
        }

        public static OutcomeSequence Chain(params OutcomeBase[] nodes)
        {
            OutcomeCanvas canvas = ScriptableObject.CreateInstance<OutcomeCanvas>();
            string finished = OutcomeConnections.GetOutcomeConnectionID(OutcomeConnectionType.Actions_Finished);
            for (int i = 0; i < nodes.Length; i++)
            {
                if (i > 0)
                {
                    nodes[i].CreateInput(finished, finished).ApplyConnection(nodes[i - 1].CreateOutput(finished, finished));
                }
                canvas.nodes.Add(nodes[i]);
            }
            return new OutcomeSequence { Sequence = canvas };
        }

        public static ConversationUiLine Line(string name, Transform parent, Vector2? textSize = null)
        {
            GameObject go = Kit.Ui(name, parent);
            TMPro.TextMeshProUGUI text = Kit.Text(name + " Text", go.transform);
            if (textSize != null)
            {
                ((RectTransform)text.transform).sizeDelta = textSize.Value;
            }
            return Kit.Add<ConversationUiLine>(go, "Content", text, "BackgroundImage", go.AddComponent<UnityEngine.UI.Image>());
        }
    }
}
