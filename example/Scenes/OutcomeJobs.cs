// The Outcome Hall (jobs D1-D2): a game scene whose hotspots each run an outcome canvas, and the door to it in the first scene.
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Serves as this scene's identifier and also as the PreviousScene of the second hero spawn
        /// point, so arriving from the hall itself lands the hero at the same entrance, facing
        /// right.
        /// </summary>
        public const string OutcomeHall = "130 Outcome Hall";

        /// <summary>
        /// The caller supplies the environment of the scene that hosts the door, and the door
        /// appears at (4, -2) under it. The door is only a hotspot, and whatever travel it performs
        /// is defined by the shared OutcomeData.ToTheHall sequence.
        /// </summary>
        static void BuildOutcomeHallDoor(Transform environment)
        {
            Kit.Hotspot(Kit.Point("Outcome Hall Door", environment, 4f, -2f), true, Kit.Verb("Use", OutcomeData.ToTheHall));
        }

        /// <summary>
        /// Creates the Environment root, the entrance, the walkable floor and the simple hotspots.
        /// It then lets the helper builders add more content under the same room transform. Last,
        /// it wires a Scene Manager with the spawn points, the arrival sequence, the projector, a
        /// conversation window and the hero's conversation data.
        /// </summary>
        static void BuildOutcomeHall()
        {
            GameObject environment = Kit.Go("Environment");
            // Both spawn points below reuse this one entrance transform at (-3, -2).
            GameObject entrance = Kit.Point("Hall Entrance", environment.transform, -3f, -2f);
            CameraExtents extents = SceneExtents(environment.transform);

            Transform room = environment.transform;
            // The walkable area is a rectangle from x -9 to 9 and y -5 to 0. Hotspots placed above
            // y = 0, such as the Lamp or the Ledger, sit outside this polygon.
            Kit.Go("Hall Floor", room).AddComponent<PolyNav2D>().polygons.Add(new[] { new Vector2(-9f, -5f), new Vector2(9f, -5f), new Vector2(9f, 0f), new Vector2(-9f, 0f) });
            // Each simple hotspot is a named point under the room, made interactable, with a Use
            // verb that runs a sequence prebuilt in OutcomeData. Only the position and the
            // sequence differ between them.
            Kit.Hotspot(Kit.Point("Bell", room, 0f, 0f), true, Kit.Verb("Use", OutcomeData.ChainOfEvents));
            Kit.Hotspot(Kit.Point("Notice Board", room, -6f, 1f), true, Kit.Verb("Use", OutcomeData.NoticeBoard));
            Kit.Hotspot(Kit.Point("Supply Chest", room, -5f, -3f), true, Kit.Verb("Use", OutcomeData.SupplyChest));
            Kit.Hotspot(Kit.Point("Tally Stone", room, -4f, 1f), true, Kit.Verb("Use", OutcomeData.TallyStone));
            Kit.Hotspot(Kit.Point("Hall Lever", room, -8f, -1f), true, Kit.Verb("Use", OutcomeData.HallLever));
            Kit.Hotspot(Kit.Point("Lamp", room, -2f, 2f), true, Kit.Verb("Use", OutcomeData.Lamp));
            Kit.Hotspot(Kit.Point("Speed Rune", room, 2f, -4f), true, Kit.Verb("Use", OutcomeData.SpeedRune));
            Kit.Hotspot(Kit.Point("Mirror", room, 6f, 1f), true, Kit.Verb("Use", OutcomeData.Mirror));
            Kit.Hotspot(Kit.Point("Curtain", room, 8f, 1f), true, Kit.Verb("Use", OutcomeData.Curtain));
            Kit.Hotspot(Kit.Point("Hourglass", room, 3f, 2f), true, Kit.Verb("Use", OutcomeData.Hourglass));
            Kit.Hotspot(Kit.Point("Ledger", room, 4f, 2f), true, Kit.Verb("Use", OutcomeData.Ledger));
            Kit.Hotspot(Kit.Point("Puzzle Box", room, -1f, -4f), true, Kit.Verb("Use", OutcomeData.PuzzleBox));
            Kit.Hotspot(Kit.Point("Porter Call", room, -7f, -1f), true, Kit.Verb("Use", OutcomeData.PorterCall));
            // Kit.Add takes the component's field names and values as alternating pairs. Here the
            // Chatterbox hotspot's own GameObject also receives a ConversationSpeaker with a fixed
            // speaker id and text colour.
            Kit.Add<ConversationSpeaker>(Kit.Hotspot(Kit.Point("Chatterbox", room, 3f, -1f), true, Kit.Verb("Use", OutcomeData.Chatterbox)).gameObject,
                "SpeakerId", ConversationSpeaker.SpeakerIdTypes.KUPRUM, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.RUST);
            Kit.Hotspot(Kit.Point("Gossip Stone", room, 4f, -1f), true, Kit.Verb("Use", OutcomeData.GossipStone));
            Kit.Hotspot(Kit.Point("Storyteller Seat", room, 5f, -1f), true, Kit.Verb("Use", OutcomeData.StorytellerSeat));
            Kit.Hotspot(Kit.Point("Party Horn", room, 6f, -1f), true, Kit.Verb("Use", OutcomeData.PartyHorn));
            // These helpers hang further hotspots and objects under the same room. The projector
            // is built later, as an argument to the Scene Manager call.
            BuildHallSounds(room);
            BuildHallProps(room);
            BuildHallViews(room);

            // The hall's Scene Manager, configured from name/value pairs. The MoviePlayer that
            // BuildHallProjector returns becomes SceneMoviePlayer.
            GameSceneManager(Kit.Go("Scene Manager"), environment, extents,
                "_heroSpawnPoints", new[]
                {
                    new HeroSpawnPoint { PreviousScene = FirstScene, Location = entrance.transform, Facing = Facing.Right },
                    new HeroSpawnPoint { PreviousScene = OutcomeHall, Location = entrance.transform, Facing = Facing.Right }
                },
                "_arrivalOutcome", new OutcomeSequence { Sequence = OutcomeData.HallArrival },
                "SceneMoviePlayer", BuildHallProjector(room),
                "ConversationUIOverride", BuildConversationWindow("Hall", "Hall Next Line", new Vector2(1400f, 240f)),
                "HeroConversationData", OutcomeData.PartyTalk);
        }

        /// <summary>
        /// Creates clips with AudioClip.Create(name, samples, channels, rate, stream). All are mono
        /// at 44100 Hz. So 88200 samples give 2 s for the fountain and the music box, 44100 give 1
        /// s for the wind chimes, and 66150 give 1.5 s for the chime.
        /// </summary>
        static void BuildHallSounds(Transform room)
        {
            AudioSource fountain = Kit.Go("Fountain", room).AddComponent<AudioSource>();
            fountain.clip = AudioClip.Create("Fountain Loop", 88200, 1, 44100, false);
            fountain.loop = true;
            // One TargetId instance goes to the chimes' Interactable and, further down, to the
            // Play action's TargetSoundPlayer. The action refers to the chimes through that shared
            // object.
            TargetId chimesId = Kit.Asset<TargetId>("Hall Wind Chimes");
            GameObject chimes = Kit.Hotspot(Kit.Point("Wind Chimes", room, 7f, 3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Wind Chimes Idle", false))).gameObject;
            chimes.GetComponent<Interactable>().TargetId = chimesId;
            chimes.AddComponent<AudioSource>().clip = AudioClip.Create("Wind Chimes", 44100, 1, 44100, false);
            AudioClip chime = AudioClip.Create("Chime", 66150, 1, 44100, false);
            GameObject musicBox = Kit.Go("Music Box", room);
            musicBox.AddComponent<AudioSource>().clip = AudioClip.Create("Music Box Tune", 88200, 1, 44100, false);
            // The counter's Increment is added as a listener on the music box's EndOfSound event.
            // So each time that OnSoundEnd raises the event, the counter goes up by one.
            CounterData chimeEnded = GameData.Counter("Outcome Chime Ended", 0, 9);
            UnityEvent endOfSound = new UnityEvent();
            endOfSound.AddListener(chimeEnded.Increment);
            // This same OnSoundEnd instance is passed to Play as OnWorldSoundEnd and to Hush as
            // OnSoundEndCancel.
            OnSoundEnd onEnd = Kit.Add<OnSoundEnd>(musicBox, "EndOfSound", endOfSound);
            OutcomeBase play = Kit.OutcomeNode("Play", 0f, null, Kit.Asset<OutcomeActionSound>("Sound", "LocalSoundPlay", musicBox.GetComponent<AudioSource>(),
                "WorldSoundPlay", chime, "OnWorldSoundEnd", onEnd, "TargetSoundPlayer", chimesId));
            OutcomeBase splash = Kit.OutcomeNode("Splash", 0f, null, Kit.Asset<OutcomeActionSound>("Sound", "LocalSoundPlay", fountain));
            // Splash follows Play through an explicit Immediate connection. Both nodes are then
            // handed to the Music Box canvas.
            Kit.Connect(play, OutcomeConnectionType.Immediate, splash);
            Kit.Hotspot(Kit.Point("Music Box Key", room, -3f, 3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Music Box", false, play, splash)));
            // Hush undoes what Music Box starts. It stops the fountain's local source, stops the
            // world chime and cancels the pending end-of-sound callback.
            Kit.Hotspot(Kit.Point("Hush Bell", room, -2f, 3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Hush Bell", false, Kit.OutcomeNode("Hush", 0f, null, Kit.Asset<OutcomeActionSound>("Sound",
                "LocalSoundStop", fountain, "WorldSoundStop", chime, "OnSoundEndCancel", onEnd)))));
        }

        /// <summary>
        /// Builds three props: a walk-to-window sequence, a shrine whose prayer runs several
        /// utility actions at once, and an animated sparkle effect.
        /// </summary>
        static void BuildHallProps(Transform room)
        {
            GameObject window = Kit.Go("Hall Window", room);
            // The walk targets this object by its name, "Hall Window". The telescope's camera pan
            // also uses that name.
            window.transform.position = new Vector3(5f, -2f, 0f);
            // Kit.Set assigns the private fields by name. EndingFacingDir makes the hero end the
            // walk facing left.
            MovementAction walk = Kit.Set(new MovementAction(), "_object", "Hero", "_targetDestination", "Hall Window", "_anim", "");
            walk.EndingFacingDir = Facing.Left;
            OutcomeBase go = Kit.OutcomeNode("Walk", 0f, null, Kit.Asset<OutcomeActionMovement>("Movement", "MovementActions", new[] { walk }));
            OutcomeBase arrive = Kit.OutcomeNode("Look Out", 0f, null, OutcomeData.Message("You look out of the hall window."));
            // Unlike Music Box, whose nodes are joined with Kit.Connect, this canvas passes true
            // and adds no explicit connection between Walk and Look Out.
            Kit.Hotspot(Kit.Point("Marked Spot", room, 1f, -4f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Marked Spot", true, go, arrive)));

            GameObject glow = Kit.Go("Shrine Glow", room, false);
            UnityEvent light = new UnityEvent();
            // The lambda captures glow. Invoking the light event, as the Pray action's
            // EventOutcome, calls SetActive(true) on it.
            light.AddListener(() => glow.SetActive(true));
            // One Utility node sets an achievement id, the glow event, and flags for hero
            // position, checkpoint save, forced autosave, the new-game-plus title and stopping the
            // autosave timer.
            Kit.Hotspot(Kit.Point("Shrine", room, 2f, 2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Shrine", false, Kit.OutcomeNode("Pray", 0f, null, Kit.Asset<OutcomeActionUtility>("Utility",
                "UnlockAchievement", "HALL_SHRINE_PRAYER", "EventOutcome", light, "UpdateHeroDataPosition", true, "CreateCheckpointSave", true,
                "ForceAutosave", true, "EnableNewGamePlusTitle", true, "StopAutosaveTimer", true)))));

            RuntimeAnimatorController sparkle = new RuntimeAnimatorController { name = "Hall Sparkles" };
            sparkle.AddParameter("Activate", AnimatorControllerParameterType.Trigger);
            AnimatorState idle = sparkle.AddState("Idle", 1f, true);
            AnimatorState burst = sparkle.AddState("Burst", 0.5f);
            // Firing the Activate trigger moves the controller from any state into Burst. Burst
            // then returns to Idle once its exit time is reached.
            sparkle.AddAnyStateTransition(burst, new AnimatorCondition(AnimatorConditionMode.If, "Activate"));
            burst.AddTransition(idle, true, 1f);
            GameObject sparkles = Kit.Go("Hall Sparkles", room);
            sparkles.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Sparkles");
            sparkles.AddComponent<Animator>().runtimeAnimatorController = sparkle;
            sparkles.AddComponent<VFX>();
            // VFXName matches the "Hall Sparkles" object created above, which carries the Animator
            // and the VFX component. The effect starts after a 0.5 delay.
            Kit.Hotspot(Kit.Point("Sparkler", room, 0f, 3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Sparkler", false, Kit.OutcomeNode("Sparkle", 0f, null, Kit.Asset<OutcomeActionVFX>("VFX",
                "VFXName", "Hall Sparkles", "VFXStartDelay", 0.5f, "LineVFXToTrigger", ConversationLine.LineVFXTypes.Flash)))));
        }

        static void BuildHallViews(Transform room)
        {
            // The puppet's controller declares one parameter of each type: bool, int, float and
            // trigger. The Pose action sets all four of them.
            RuntimeAnimatorController puppetController = new RuntimeAnimatorController { name = "Puppet" };
            puppetController.AddParameter("Waving", AnimatorControllerParameterType.Bool);
            puppetController.AddParameter("Pose", AnimatorControllerParameterType.Int);
            puppetController.AddParameter("Speed", AnimatorControllerParameterType.Float);
            puppetController.AddParameter("Bow", AnimatorControllerParameterType.Trigger);
            AnimatorState stand = puppetController.AddState("Stand", 1f, true);
            AnimatorState bow = puppetController.AddState("Bow", 1f);
            // Stand goes to Bow only when the Bow trigger fires. Bow returns to Stand on exit
            // time.
            stand.AddTransition(bow, new AnimatorCondition(AnimatorConditionMode.If, "Bow"));
            bow.AddTransition(stand, true, 1f);
            GameObject puppet = Kit.Go("Puppet", room);
            // The Animator sits on the child "Puppet Body", while the AnimParamSet entries name
            // the object "Puppet".
            Kit.Go("Puppet Body", puppet.transform).AddComponent<Animator>().runtimeAnimatorController = puppetController;
            // Each parameter value is given as a string together with its Type: "true", "3" and
            // "1.5". The trigger entry has no value. WaitForAnimFinish is set on this node.
            OutcomeBase pose = Kit.OutcomeNode("Pose", 0f, null, Kit.Asset<OutcomeActionAnimation>("Animation", "WaitForAnimFinish", true, "Animation", OneShotAnimation.Id.Throw, "AnimParams", new[]
            {
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Waving", Type = AnimatorControllerParameterType.Bool, Value = "true" },
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Pose", Type = AnimatorControllerParameterType.Int, Value = "3" },
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Speed", Type = AnimatorControllerParameterType.Float, Value = "1.5" },
                new AnimParamSet { ObjectName = "Puppet", ParamName = "Bow", Type = AnimatorControllerParameterType.Trigger }
            }));
            OutcomeBase applause = Kit.OutcomeNode("Applause", 0f, null, OutcomeData.Message("The puppet bows back."));
            Kit.Hotspot(Kit.Point("Puppet Strings", room, -7f, 2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Puppet Strings", true, pose, applause)));

            // The override region runs from (-4, -3) to (8, 3), a 12 by 6 area. The telescope
            // selects it through ExtentOverrideName "Telescope Extents".
            GameObject view = Kit.Go("Telescope Extents", room);
            GameObject viewLow = Kit.Go("Telescope Lower Left", view.transform);
            viewLow.transform.position = new Vector3(-4f, -3f, 0f);
            GameObject viewHigh = Kit.Go("Telescope Upper Right", view.transform);
            viewHigh.transform.position = new Vector3(8f, 3f, 0f);
            Kit.Add<CameraExtents>(view, "LowerLeftExtent", viewLow, "UpperRightExtent", viewHigh);
            Kit.Hotspot(Kit.Point("Telescope", room, 7f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Telescope", false, Kit.OutcomeNode("Look Through", 0f, null, Kit.Asset<OutcomeSwitchCameraTarget>("Camera",
                "CameraPanTarget", "Hall Window", "PanTime", 1f, "PanCameraSize", 3f, "ExtentOverrideName", "Telescope Extents")))));
            // The cap reverses the telescope. It clears the extent and camera-size overrides, then
            // attaches the camera to the hero and snaps it there.
            Kit.Hotspot(Kit.Point("Telescope Cap", room, 8f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Telescope Cap", false, Kit.OutcomeNode("Cap", 0f, null, Kit.Asset<OutcomeSwitchCameraTarget>("Camera",
                "ClearExtentOverride", true, "ClearSceneCameraSizeOverride", true, "AttachToHero", true, "SnapToHero", true)))));

            // The close-up is built under its own root, "Peephole Closeup", outside the room and
            // at x = 40, far beyond the floor's x = 9 edge. Peek refers to that root by name.
            GameObject closeup = Kit.Go("Peephole Lens", Kit.Go("Peephole Closeup").transform, false);
            closeup.transform.position = new Vector3(40f, 0f, 0f);
            GameObject top = Kit.Go("Peephole Top", closeup.transform);
            top.transform.position = new Vector3(40f, 2f, 0f);
            // The top and bottom extents at y = 2 and y = -2 give the ZoomTarget a 4-unit-tall
            // frame.
            GameObject bottom = Kit.Go("Peephole Bottom", closeup.transform);
            bottom.transform.position = new Vector3(40f, -2f, 0f);
            Kit.Add<ZoomTarget>(closeup, "_topExtent", top.transform, "_bottomExtent", bottom.transform, "_enterCounters", new[] { GameData.Counter("Outcome Peephole Looks", 0, 9) });
            Kit.Hotspot(Kit.Point("Peephole", room, -6f, -1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Peephole", false, Kit.OutcomeNode("Peek", 0f, null,
                Kit.Asset<OutcomeActionZoom>("Zoom", "ZoomTargetName", "Peephole Closeup")))));
            // The shutter is parented to the close-up rather than the room. Its EndActiveZoom
            // leaves the peephole view.
            Kit.Hotspot(Kit.Point("Peephole Shutter", closeup.transform, 40f, 0f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Peephole Shutter", false, Kit.OutcomeNode("Shut", 0f, null,
                Kit.Asset<OutcomeActionZoom>("Zoom", "EndActiveZoom", true)))));
            GameObject postcard = Kit.Go("Postcard", room);
            postcard.AddComponent<SpriteRenderer>();
            // PopupZoom receives this component directly, whereas the other zoom actions look
            // their target up by name.
            PopupZoomTarget card = Kit.Add<PopupZoomTarget>(postcard, "PopUpSprite", Kit.Sprite("Postcard Close-up"));
            Kit.Hotspot(Kit.Point("Postcard Rack", room, -5f, 2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Postcard Rack", false, Kit.OutcomeNode("Pick Card", 0f, null,
                Kit.Asset<OutcomeActionZoom>("Zoom", "PopupZoom", card)))));

            // GameObject.Find searches only active objects by name. A header canvas is built here
            // only when no active HeaderMessage exists yet.
            if (GameObject.Find("HeaderMessage") == null)
            {
                GameObject canvas = Kit.Ui("Hall Canvas", room);
                canvas.AddComponent<Canvas>();
                GameObject header = Kit.Ui("HeaderMessage", canvas.transform);
                Kit.Add<UIHeader>(header, "_lines", new[] { Kit.Ui("Hall Header Line", header.transform).AddComponent<UnityEngine.UI.Text>() });
            }

            // Call Court shows the court menu, the hint and defense buttons, and the hall evidence
            // image. Adjourn hides the menu, the hint button and the image.
            OutcomeBase call = Kit.OutcomeNode("Call Court", 0f, null, Kit.Asset<OutcomeActionTrial>("Trial", "ShowCourtMenuButton", true, "ShowCourtHintButton", true,
                "ConvoImageToShow", OutcomeData.HallEvidence, "ShowCourtDefenseButtons", true));
            // Adjourn and Hang Up are the only nodes built with 1f rather than 0f as the second
            // argument.
            OutcomeBase adjourn = Kit.OutcomeNode("Adjourn", 1f, null,
                Kit.Asset<OutcomeActionTrial>("Trial", "HideCourtMenuButton", true, "HideCourtHintButton", true, "HideConvoImage", true));
            Kit.Hotspot(Kit.Point("Court Bell", room, 1f, 2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Court Bell", true, call, adjourn)));

            OutcomeBase ring = Kit.OutcomeNode("Ring", 0f, null, Kit.Asset<OutcomeActionChittr>("Chittr", "ShowChittr", true, "UpdateChittrHistory", true));
            OutcomeBase hangUp = Kit.OutcomeNode("Hang Up", 1f, null, Kit.Asset<OutcomeActionChittr>("Chittr", "HideChittr", true));
            Kit.Hotspot(Kit.Point("Phone", room, 5f, 3f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Phone", true, ring, hangUp)));
        }

        /// <summary>
        /// Returns the MoviePlayer so BuildOutcomeHall can pass it as SceneMoviePlayer. The
        /// MediaPlayer with Duration 2 lives on a child of the screen, and _deletePlayerOnFinish is
        /// set to false.
        /// </summary>
        static MoviePlayer BuildHallProjector(Transform room)
        {
            GameObject screen = Kit.Go("Hall Screen", room);
            Kit.Add<RenderHeads.Media.AVProVideo.MediaPlayer>(Kit.Go("Hall Screen Media", screen.transform), "Duration", 2f);
            MoviePlayer movie = Kit.Add<MoviePlayer>(screen, "_deletePlayerOnFinish", false);
            // ClipToPlay is a path string. The Projector canvas pairs it with a closing message
            // node.
            OutcomeBase roll = Kit.OutcomeNode("Roll", 0f, null, Kit.Asset<OutcomeActionCutscene>("Cutscene", "ClipToPlay", "Movies/Hall Reel.mp4"));
            OutcomeBase end = Kit.OutcomeNode("Reel Ends", 0f, null, OutcomeData.Message("The reel flaps to its end."));
            Kit.Hotspot(Kit.Point("Projector", room, -8f, 2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Projector", true, roll, end)));
            return movie;
        }
    }
}
