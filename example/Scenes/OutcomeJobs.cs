// The Outcome Hall (jobs D1-D2): a game scene whose hotspots each run an outcome canvas, and the door to it in the first scene.
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureHost
{
    public static partial class Scenes
    {
        public const string OutcomeHall = "130 Outcome Hall";

        static void BuildOutcomeHallDoor(Transform environment)
        {
            OutcomeHotspot("Outcome Hall Door", environment, OutcomeData.ToTheHall, new Vector3(4f, -2f, 0f));
        }

        static void BuildOutcomeHall()
        {
            GameObject environment = Kit.Go("Environment");
            GameObject entrance = CameraKit.Point("Hall Entrance", environment.transform, -3f, -2f);
            CameraExtents extents = SceneExtents(environment.transform);

            Transform room = environment.transform;
            Kit.Go("Hall Floor", room).AddComponent<PolyNav2D>().polygons.Add(new[] { new Vector2(-9f, -5f), new Vector2(9f, -5f), new Vector2(9f, 0f), new Vector2(-9f, 0f) });
            OutcomeHotspot("Bell", room, OutcomeData.ChainOfEvents, new Vector3(0f, 0f, 0f));
            OutcomeHotspot("Notice Board", room, OutcomeData.NoticeBoard, new Vector3(-6f, 1f, 0f));
            OutcomeHotspot("Supply Chest", room, OutcomeData.SupplyChest, new Vector3(-5f, -3f, 0f));
            OutcomeHotspot("Tally Stone", room, OutcomeData.TallyStone, new Vector3(-4f, 1f, 0f));
            OutcomeHotspot("Hall Lever", room, OutcomeData.HallLever, new Vector3(-8f, -1f, 0f));
            OutcomeHotspot("Lamp", room, OutcomeData.Lamp, new Vector3(-2f, 2f, 0f));
            OutcomeHotspot("Speed Rune", room, OutcomeData.SpeedRune, new Vector3(2f, -4f, 0f));
            OutcomeHotspot("Mirror", room, OutcomeData.Mirror, new Vector3(6f, 1f, 0f));
            OutcomeHotspot("Curtain", room, OutcomeData.Curtain, new Vector3(8f, 1f, 0f));
            OutcomeHotspot("Hourglass", room, OutcomeData.Hourglass, new Vector3(3f, 2f, 0f));
            OutcomeHotspot("Ledger", room, OutcomeData.Ledger, new Vector3(4f, 2f, 0f));
            OutcomeHotspot("Puzzle Box", room, OutcomeData.PuzzleBox, new Vector3(-1f, -4f, 0f));
            OutcomeHotspot("Porter Call", room, OutcomeData.PorterCall, new Vector3(-7f, -1f, 0f));
            Kit.Add<ConversationSpeaker>(OutcomeHotspot("Chatterbox", room, OutcomeData.Chatterbox, new Vector3(3f, -1f, 0f)).gameObject,
                "SpeakerId", ConversationSpeaker.SpeakerIdTypes.KUPRUM, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.RUST);
            OutcomeHotspot("Gossip Stone", room, OutcomeData.GossipStone, new Vector3(4f, -1f, 0f));
            OutcomeHotspot("Storyteller Seat", room, OutcomeData.StorytellerSeat, new Vector3(5f, -1f, 0f));
            OutcomeHotspot("Party Horn", room, OutcomeData.PartyHorn, new Vector3(6f, -1f, 0f));
            BuildHallSounds(room);
            BuildHallProps(room);
            BuildHallViews(room);

            GameSceneManager(Kit.Go("Scene Manager"), environment, extents,
                "_heroSpawnPoints", new[]
                {
                    new HeroSpawnPoint { PreviousScene = FirstScene, Location = entrance.transform, Facing = Facing.Right },
                    new HeroSpawnPoint { PreviousScene = OutcomeHall, Location = entrance.transform, Facing = Facing.Right }
                },
                "_arrivalOutcome", OutcomeData.Sequence(OutcomeData.HallArrival),
                "SceneMoviePlayer", BuildHallProjector(room),
                "ConversationUIOverride", BuildConversationWindow("Hall", "Hall Next Line", new Vector2(1400f, 240f)),
                "HeroConversationData", OutcomeData.PartyTalk);
        }

        static void BuildHallSounds(Transform room)
        {
            AudioSource fountain = Kit.Go("Fountain", room).AddComponent<AudioSource>();
            fountain.clip = AudioClip.Create("Fountain Loop", 88200, 1, 44100, false);
            fountain.loop = true;
            TargetId chimesId = Kit.Asset<TargetId>("Hall Wind Chimes");
            GameObject chimes = OutcomeHotspot("Wind Chimes", room, OutcomeData.Canvas("Wind Chimes Idle"), new Vector3(7f, 3f, 0f)).gameObject;
            chimes.GetComponent<Interactable>().TargetId = chimesId;
            chimes.AddComponent<AudioSource>().clip = AudioClip.Create("Wind Chimes", 44100, 1, 44100, false);
            AudioClip chime = AudioClip.Create("Chime", 66150, 1, 44100, false);
            GameObject musicBox = Kit.Go("Music Box", room);
            musicBox.AddComponent<AudioSource>().clip = AudioClip.Create("Music Box Tune", 88200, 1, 44100, false);
            CounterData chimeEnded = GameData.Counter("Outcome Chime Ended", 0, 9);
            UnityEvent endOfSound = new UnityEvent();
            endOfSound.AddListener(chimeEnded.Increment);
            OnSoundEnd onEnd = Kit.Add<OnSoundEnd>(musicBox, "EndOfSound", endOfSound);
            OutcomeBase play = OutcomeData.Node("Play", Kit.Asset<OutcomeActionSound>("Sound", "LocalSoundPlay", musicBox.GetComponent<AudioSource>(),
                "WorldSoundPlay", chime, "OnWorldSoundEnd", onEnd, "TargetSoundPlayer", chimesId));
            OutcomeBase splash = OutcomeData.Node("Splash", Kit.Asset<OutcomeActionSound>("Sound", "LocalSoundPlay", fountain));
            OutcomeData.Connect(play, OutcomeData.Immediate, splash);
            OutcomeHotspot("Music Box Key", room, OutcomeData.Canvas("Music Box", play, splash), new Vector3(-3f, 3f, 0f));
            OutcomeHotspot("Hush Bell", room, OutcomeData.Canvas("Hush Bell", OutcomeData.Node("Hush", Kit.Asset<OutcomeActionSound>("Sound",
                "LocalSoundStop", fountain, "WorldSoundStop", chime, "OnSoundEndCancel", onEnd))), new Vector3(-2f, 3f, 0f));
        }

        static void BuildHallProps(Transform room)
        {
            GameObject window = Kit.Go("Hall Window", room);
            window.transform.position = new Vector3(5f, -2f, 0f);
            MovementAction walk = Kit.Set(new MovementAction(), "_object", "Hero", "_targetDestination", "Hall Window", "_anim", "");
            walk.EndingFacingDir = Facing.Left;
            OutcomeBase go = OutcomeData.Node("Walk", Kit.Asset<OutcomeActionMovement>("Movement", "MovementActions", new[] { walk }));
            OutcomeBase arrive = OutcomeData.Node("Look Out", OutcomeData.Message("You look out of the hall window."));
            OutcomeData.Connect(go, OutcomeData.ActionsFinished, arrive);
            OutcomeHotspot("Marked Spot", room, OutcomeData.Canvas("Marked Spot", go, arrive), new Vector3(1f, -4f, 0f));

            GameObject glow = Kit.Go("Shrine Glow", room, false);
            UnityEvent light = new UnityEvent();
            light.AddListener(() => glow.SetActive(true));
            OutcomeHotspot("Shrine", room, OutcomeData.Canvas("Shrine", OutcomeData.Node("Pray", Kit.Asset<OutcomeActionUtility>("Utility",
                "UnlockAchievement", "HALL_SHRINE_PRAYER", "EventOutcome", light, "UpdateHeroDataPosition", true, "CreateCheckpointSave", true,
                "ForceAutosave", true, "EnableNewGamePlusTitle", true, "StopAutosaveTimer", true))), new Vector3(2f, 2f, 0f));

            RuntimeAnimatorController sparkle = new RuntimeAnimatorController { name = "Hall Sparkles" };
            sparkle.AddParameter("Activate", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = sparkle.AddState("Idle", 1f, true);
            AnimatorState burst = sparkle.AddState("Burst", 0.5f);
            sparkle.AddAnyStateTransition(burst, new AnimatorCondition(AnimatorConditionMode.If, "Activate"));
            burst.AddTransition(idle, true, 1f);
            GameObject sparkles = Kit.Go("Hall Sparkles", room);
            sparkles.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Sparkles");
            sparkles.AddComponent<Animator>().runtimeAnimatorController = sparkle;
            sparkles.AddComponent<VFX>();
            OutcomeHotspot("Sparkler", room, OutcomeData.Canvas("Sparkler", OutcomeData.Node("Sparkle", Kit.Asset<OutcomeActionVFX>("VFX",
                "VFXName", "Hall Sparkles", "VFXStartDelay", 0.5f, "LineVFXToTrigger", ConversationLine.LineVFXTypes.Flash))), new Vector3(0f, 3f, 0f));
        }

        static void BuildHallViews(Transform room)
        {
            RuntimeAnimatorController strings = new RuntimeAnimatorController { name = "Puppet" };
            strings.AddParameter("Waving", AnimatorControllerParameterType.Bool);
            strings.AddParameter("Pose", AnimatorControllerParameterType.Int);
            strings.AddParameter("Speed", AnimatorControllerParameterType.Float);
            strings.AddParameter("Bow", AnimatorControllerParameterType.Trigger);
            AnimatorState stand = strings.AddState("Stand", 1f, true);
            AnimatorState bow = strings.AddState("Bow", 1f);
            stand.AddTransition(bow, new AnimatorCondition(AnimatorConditionMode.If, "Bow"));
            bow.AddTransition(stand, true, 1f);
            GameObject puppet = Kit.Go("Puppet", room);
            Kit.Go("Puppet Body", puppet.transform).AddComponent<Animator>().runtimeAnimatorController = strings;
            OutcomeBase pose = OutcomeData.Node("Pose", Kit.Asset<OutcomeActionAnimation>("Animation", "WaitForAnimFinish", true, "Animation", OneShotAnimation.Id.Throw, "AnimParams", new[]
            {
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Waving", Type = AnimatorControllerParameterType.Bool, Value = "true" },
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Pose", Type = AnimatorControllerParameterType.Int, Value = "3" },
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Speed", Type = AnimatorControllerParameterType.Float, Value = "1.5" },
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Bow", Type = AnimatorControllerParameterType.Trigger }
            }));
            OutcomeBase applause = OutcomeData.Node("Applause", OutcomeData.Message("The puppet bows back."));
            OutcomeData.Connect(pose, OutcomeData.ActionsFinished, applause);
            OutcomeHotspot("Puppet Strings", room, OutcomeData.Canvas("Puppet Strings", pose, applause), new Vector3(-7f, 2f, 0f));

            GameObject view = Kit.Go("Telescope Extents", room);
            GameObject viewLow = Kit.Go("Telescope Lower Left", view.transform);
            viewLow.transform.position = new Vector3(-4f, -3f, 0f);
            GameObject viewHigh = Kit.Go("Telescope Upper Right", view.transform);
            viewHigh.transform.position = new Vector3(8f, 3f, 0f);
            Kit.Add<CameraExtents>(view, "LowerLeftExtent", viewLow, "UpperRightExtent", viewHigh);
            OutcomeHotspot("Telescope", room, OutcomeData.Canvas("Telescope", OutcomeData.Node("Look Through", Kit.Asset<OutcomeSwitchCameraTarget>("Camera",
                "CameraPanTarget", "Hall Window", "PanTime", 1f, "PanCameraSize", 3f, "ExtentOverrideName", "Telescope Extents"))), new Vector3(7f, -1f, 0f));
            OutcomeHotspot("Telescope Cap", room, OutcomeData.Canvas("Telescope Cap", OutcomeData.Node("Cap", Kit.Asset<OutcomeSwitchCameraTarget>("Camera",
                "ClearExtentOverride", true, "ClearSceneCameraSizeOverride", true, "AttachToHero", true, "SnapToHero", true))), new Vector3(8f, -1f, 0f));

            GameObject closeup = Kit.Go("Peephole Lens", Kit.Go("Peephole Closeup").transform, false);
            closeup.transform.position = new Vector3(40f, 0f, 0f);
            GameObject top = Kit.Go("Peephole Top", closeup.transform);
            top.transform.position = new Vector3(40f, 2f, 0f);
            GameObject bottom = Kit.Go("Peephole Bottom", closeup.transform);
            bottom.transform.position = new Vector3(40f, -2f, 0f);
            Kit.Add<ZoomTarget>(closeup, "_topExtent", top.transform, "_bottomExtent", bottom.transform, "_enterCounters", new[] { GameData.Counter("Outcome Peephole Looks", 0, 9) });
            OutcomeHotspot("Peephole", room, OutcomeData.Canvas("Peephole", OutcomeData.Node("Peek", Kit.Asset<OutcomeActionZoom>("Zoom", "ZoomTargetName", "Peephole Closeup"))), new Vector3(-6f, -1f, 0f));
            OutcomeHotspot("Peephole Shutter", closeup.transform, OutcomeData.Canvas("Peephole Shutter", OutcomeData.Node("Shut", Kit.Asset<OutcomeActionZoom>("Zoom", "EndActiveZoom", true))), new Vector3(40f, 0f, 0f));
            GameObject postcard = Kit.Go("Postcard", room);
            postcard.AddComponent<SpriteRenderer>();
            PopupZoomTarget card = Kit.Add<PopupZoomTarget>(postcard, "PopUpSprite", Kit.Sprite("Postcard Close-up"));
            OutcomeHotspot("Postcard Rack", room, OutcomeData.Canvas("Postcard Rack", OutcomeData.Node("Pick Card", Kit.Asset<OutcomeActionZoom>("Zoom", "PopupZoom", card))), new Vector3(-5f, 2f, 0f));

            if (GameObject.Find("HeaderMessage") == null)
            {
                GameObject canvas = Kit.Ui("Hall Canvas", room);
                canvas.AddComponent<Canvas>();
                GameObject header = Kit.Ui("HeaderMessage", canvas.transform);
                Kit.Add<UIHeader>(header, "_lines", new[] { Kit.Ui("Hall Header Line", header.transform).AddComponent<UnityEngine.UI.Text>() });
            }

            OutcomeBase call = OutcomeData.Node("Call Court", Kit.Asset<OutcomeActionTrial>("Trial", "ShowCourtMenuButton", true, "ShowCourtHintButton", true,
                "ConvoImageToShow", OutcomeData.HallEvidence, "ShowCourtDefenseButtons", true));
            OutcomeBase adjourn = OutcomeData.Node("Adjourn", Kit.Asset<OutcomeActionTrial>("Trial", "HideCourtMenuButton", true, "HideCourtHintButton", true, "HideConvoImage", true));
            adjourn.StartDelay = 1f;
            OutcomeData.Connect(call, OutcomeData.ActionsFinished, adjourn);
            OutcomeHotspot("Court Bell", room, OutcomeData.Canvas("Court Bell", call, adjourn), new Vector3(1f, 2f, 0f));

            OutcomeBase ring = OutcomeData.Node("Ring", Kit.Asset<OutcomeActionChittr>("Chittr", "ShowChittr", true, "UpdateChittrHistory", true));
            OutcomeBase hangUp = OutcomeData.Node("Hang Up", Kit.Asset<OutcomeActionChittr>("Chittr", "HideChittr", true));
            hangUp.StartDelay = 1f;
            OutcomeData.Connect(ring, OutcomeData.ActionsFinished, hangUp);
            OutcomeHotspot("Phone", room, OutcomeData.Canvas("Phone", ring, hangUp), new Vector3(5f, 3f, 0f));
        }

        static MoviePlayer BuildHallProjector(Transform room)
        {
            GameObject screen = Kit.Go("Hall Screen", room);
            Kit.Add<RenderHeads.Media.AVProVideo.MediaPlayer>(Kit.Go("Hall Screen Media", screen.transform), "Duration", 2f);
            MoviePlayer movie = Kit.Add<MoviePlayer>(screen, "_deletePlayerOnFinish", false);
            OutcomeBase roll = OutcomeData.Node("Roll", Kit.Asset<OutcomeActionCutscene>("Cutscene", "ClipToPlay", "Movies/Hall Reel.mp4"));
            OutcomeBase end = OutcomeData.Node("Reel Ends", OutcomeData.Message("The reel flaps to its end."));
            OutcomeData.Connect(roll, OutcomeData.ActionsFinished, end);
            OutcomeHotspot("Projector", room, OutcomeData.Canvas("Projector", roll, end), new Vector3(-8f, 2f, 0f));
            return movie;
        }

        public static Interactable OutcomeHotspot(string name, Transform parent, OutcomeCanvas canvas, Vector3 position)
        {
            return Hotspot(name, parent, position, "Use", false, canvas);
        }
    }
}
