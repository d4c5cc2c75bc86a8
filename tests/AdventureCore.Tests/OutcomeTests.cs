// Jobs D1-D3: outcome sequences run from the Outcome Hall's hotspots, each outcome action inside a sequence, the node editor played through the host's commands.
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using AdventureCore;
using AdventureHost;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace AdventureCore.Tests
{
    public class OutcomeTests : HostTest
    {
        /// <summary>
        /// Starts a new game, goes through the hall door and waits three seconds. It then presses
        /// Space and waits half a second before any hotspot is clicked.
        /// </summary>
        private static void EnterHall()
        {
            NewGame();
            Host.Click("Outcome Hall Door");
            Host.Wait(3f);
            Host.Key(KeyCode.Space);
            Host.Wait(0.5f);
        }

        /// <summary>
        /// Sets which link of the message text counts as under the pointer, then sends a left
        /// click, so a link is chosen without a cursor position.
        /// </summary>
        private static void ClickMessageLink(int index)
        {
            GameObject.Find("Message").GetComponent<TMP_Text>().PointerLinkIndex = index;
            Host.Key(KeyCode.Mouse0);
            Host.Wait(0.2f);
        }

        private static void NextMessage()
        {
            Host.Key(KeyCode.Space);
            Host.Wait(0.2f);
        }

        /// <summary>
        /// Returns only the first verb's outcome sequence of the named hotspot.
        /// </summary>
        private static OutcomeSequence HotspotSequence(string name)
        {
            return GameObject.Find(name).GetComponent<Interactable>().Verbs[0].Outcome;
        }

        private static int Value(string counter)
        {
            return GameData.Counter(counter).GetValue();
        }

        [Fact]
        public void D1_BellRunsItsChainAlongEachConnectionTypeOnAWorkingCopy()
        {
            EnterHall();
            OutcomeSequence bell = HotspotSequence("Bell");

            // One click must show the bell message and already raise both counters to 1, before
            // the message is dismissed.
            Assert.True(Host.Click("Bell"));
            Host.Wait(0.2f);
            Assert.True(bell.IsSequenceRunning());
            Assert.Equal("The bell rings.", MessageText);
            Assert.Equal(1, Value("Outcome Bell Echoes"));
            Assert.Equal(1, Value("Outcome Lid Checked"));

            // Dismissing the message leaves a node waiting out its start delay, which is reported
            // as a pending outcome. About a second later the delay ends and the box message
            // appears.
            NextMessage();
            Assert.Null(MessageText);
            Assert.True(AdventureCore.SceneManager.instance.HasPendingOutcomes());
            Host.Wait(1f);
            Assert.False(AdventureCore.SceneManager.instance.HasPendingOutcomes());
            Assert.StartsWith("A box hums beside the bell.", MessageText);

            // Link 0 follows the confirm path, opening the box.
            ClickMessageLink(0);
            Assert.Equal("The box opens.", MessageText);
            Assert.Equal(1, Value("Outcome Box Opened"));
            NextMessage();
            Host.Wait(0.2f);
            Assert.False(bell.IsSequenceRunning());
            // After the run, no action in the shared ChainOfEvents asset reports finished, so the
            // run must have worked on a copy.
            Assert.All(OutcomeData.ChainOfEvents.nodes.Cast<OutcomeBase>().SelectMany(n => n.ActionsList), a => Assert.False(a.IsActionFinished()));

            // A second ring must take the already-open branch: Bell Echoes rises to 2 while Lid
            // Checked stays at 1.
            Host.Click("Bell");
            Host.Wait(0.2f);
            Assert.Equal("The bell rings.", MessageText);
            NextMessage();
            Assert.Equal("The lid is already open.", MessageText);
            Assert.Equal(2, Value("Outcome Bell Echoes"));
            Assert.Equal(1, Value("Outcome Lid Checked"));
            Assert.Empty(Engine.Exceptions);
        }
    
        [Fact]
        public void D1_CancelLinkTakesOnlyTheCancelPort()
        {
            EnterHall();
            Host.Click("Bell");
            Host.Wait(0.2f);
            NextMessage();
            Host.Wait(1f);

            // Link 1 must follow only the cancel port. The box stays shut, and Box Opened remains
            // 0.
            ClickMessageLink(1);

            Assert.Equal("You leave the box shut.", MessageText);
            Assert.Equal(0, Value("Outcome Box Opened"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D1_LeavingDuringStartDelayEndsTheDelayedNode()
        {
            EnterHall();
            Host.Click("Bell");
            Host.Wait(0.2f);
            NextMessage();
            Assert.True(AdventureCore.SceneManager.instance.HasPendingOutcomes());

            // The game leaves for the main menu while the delayed node is still pending. No node
            // update coroutine may survive the scene change.
            Host.Key(KeyCode.Escape);
            Host.Wait(0.5f);
            Host.Click("Main Menu");
            Host.Wait(5f);

            Assert.Equal(Scenes.StartMenu, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(0, NodeUpdatesRunning());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Reads the Engine's private static coroutine list and each Coroutine's private m_Routine
        /// by reflection. It counts the routines whose type name contains "NodeUpdate".
        /// </summary>
        private static int NodeUpdatesRunning()
        {
            IList running = (IList)typeof(Engine).GetField("s_Coroutines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FieldInfo routine = typeof(Coroutine).GetField("m_Routine", BindingFlags.NonPublic | BindingFlags.Instance);
            return running.Cast<Coroutine>().Count(c => routine.GetValue(c).GetType().Name.Contains("NodeUpdate"));
        }

        [Fact]
        public void D1_QueriesAnswerFromTheNodesWhoseConditionHolds()
        {
            NewGame();
            CounterData gate = GameData.Counter("Outcome Bell Echoes");
            // The gated node runs only while Outcome Bell Echoes equals 1, and it holds a real
            // exit scene, zoom target and conversation.
            OutcomeBase gated = Kit.OutcomeNode("Gated", 0f, Kit.Condition(new CounterTest(gate, ComparisonOp.Equals, 1)),
                Kit.Asset<OutcomeActionChangeScene>("Exit", "GoToScene", Scenes.OutcomeHall),
                Kit.Asset<OutcomeActionZoom>("Zoom", "ZoomTarget", new GameObject("Closeup").AddComponent<ZoomTarget>()),
                Kit.Asset<OutcomeActionConversation>("Talk", "ConversationToTrigger", Kit.Asset<Conversation>("Chat")));
            // The open node has no condition, but its actions are empty: an empty scene name, no
            // zoom target and no conversation. It can make WillActivate true but cannot answer the
            // other three queries.
            OutcomeBase open = Kit.OutcomeNode("Open", 0f, null, Kit.Asset<OutcomeActionChangeScene>("No Exit", "GoToScene", ""),
                Kit.Asset<OutcomeActionZoom>("No Zoom"), Kit.Asset<OutcomeActionConversation>("No Talk"));
            OutcomeSequence sequence = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Queries", false, gated, open) };

            // With the gate still at 0, only the open node qualifies, so every query except
            // WillActivate is false. An OutcomeSequence with no canvas never activates.
            Assert.False(sequence.HasExitOutcome());
            Assert.False(sequence.HasCloseupOutcome());
            Assert.False(sequence.HasConversation());
            Assert.True(sequence.WillActivate());
            Assert.False(new OutcomeSequence().WillActivate());

            gate.Set(1);
            Assert.True(sequence.HasExitOutcome());
            Assert.True(sequence.HasCloseupOutcome());
            Assert.True(sequence.HasConversation());

            // Giving the open node a condition on value 2 and setting the gate to 0 leaves no node
            // whose condition holds.
            open.ActivateCondition = Kit.Condition(new CounterTest(gate, ComparisonOp.Equals, 2));
            gate.Set(0);
            Assert.False(sequence.WillActivate());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D1_ANodeSkipsANullActionAndAnAbortedCanvasRunsAgain()
        {
            EnterHall();
            // The Say node's second action is null and must be skipped. The canvas is passed true,
            // unlike the Queries canvas.
            OutcomeCanvas canvas = Kit.OutcomeCanvas("Again", true, Kit.OutcomeNode("Say", 0f, null, OutcomeData.Message("Once more."), null),
                Kit.OutcomeNode("Tally", 0f, null, OutcomeData.Counters(OutcomeData.Change(GameData.Counter("Outcome Tally"), CounterChangeType.Increment))));
            canvas.RunOutcomeCanvas(null);
            Host.Wait(0.2f);
            // The run is aborted while its message shows. Dismissing it must leave no message, and
            // a fresh run must show the message again and count the tally once.
            canvas.AbortCanvasRun();
            NextMessage();
            Assert.Null(MessageText);

            canvas.RunOutcomeCanvas(null);
            Host.Wait(0.2f);
            Assert.Equal("Once more.", MessageText);
            NextMessage();
            Assert.Equal(1, Value("Outcome Tally"));
            Assert.Empty(Engine.Exceptions);
        }

        // Runs host command lines as the designer types them; returns what they print.
        private static string Commands(params string[] lines)
        {
            StringWriter output = new StringWriter();
            foreach (string line in lines)
            {
                // Every command writes into the same writer, so the returned text holds all the
                // commands' output in order.
                Host.Command(line, output);
            }
            return output.ToString();
        }

        private static string[] MenuItems(string screen)
        {
            // Takes the last line starting with "menu: ", drops that 6-character prefix, splits on
            // ", " and sorts. For example, "menu: Confirm, Cancel" gives Cancel, Confirm.
            return screen.Split('\n').Last(line => line.StartsWith("menu: ")).Substring(6).Trim().Split(", ").OrderBy(item => item).ToArray();
        }

        [Fact]
        public void D3_NodeEditorCreatesANodeAddsAnActionAndPortsAndDeletesAfterConfirmation()
        {
            Host.Start();
            // Plays into the hall through commands only, then opens the node editor on Marked
            // Spot's sequence.
            Commands("click New Game", "wait 0.5", "click Decline", "wait 3", "click Outcome Hall Door", "wait 3", "key Space", "wait 0.5", "edit Marked Spot");
            string screen = Commands("menu 400 300", "pick Outcome/Outcome Node", "press + 2", "screen");
            Assert.Contains("node Outcome at (400, 300): inputs none; outputs none; actions none", screen);
            string[] actions = { "Message", "Inventory", "Counters", "Conversation", "ChangeScene", "Fade", "Sound", "Animation", "Movement", "NPC Goal",
                "Polynav", "ChangeHeroes", "Chittr", "Cutscene", "Trial", "UI", "Utility", "VFX", "Zoom", "ChangeCameraTarget", "Custom Outcome" };
            // The new node's action menu must offer exactly these 21 action types, in any order.
            Assert.Equal(actions.OrderBy(a => a), MenuItems(screen));
            foreach (string action in actions)
            {
                // Each menu name must also work directly: the created action keeps that name and
                // can be drawn without throwing.
                OutcomeActionBase created = OutcomeActionBase.CreateNewOutcomeAction(action);
                Assert.Equal(action, created.ActionName);
                created.DrawAction();
            }

            screen = Commands("pick Counters", "press Add Output 2", "screen");
            Assert.Equal(new[] { "Actions Finished", "Activate Failed", "Cancel", "Confirm", "Immediate" }, MenuItems(screen));
            // The X buttons are numbered across the whole screen, and X 2 is the input on the Look
            // Out node. Pressing it must ask for confirmation and delete nothing.
            screen = Commands("pick Confirm", "press Add Input 2", "pick Immediate", "press X 2", "screen");
            Assert.Contains("node Outcome at (400, 300): inputs Immediate (X 4); outputs Confirm (X 5); actions Counters (X 6)", screen);
            Assert.Contains("box Delete Input: Are you sure you want to delete this Actions Finished input?", screen);
            screen = Commands("cancel", "screen");
            Assert.Contains("node Look Out at (0, 0): inputs Actions Finished from Walk (X 2); outputs none; actions Message (X 3)", screen);
            Assert.DoesNotContain("box ", screen);
            // Each confirmed delete renumbers the buttons. After the first delete, Look Out's
            // Message becomes X 2, Immediate X 3, Confirm X 4 and Counters X 5, so the second
            // "press X 4" removes the Confirm output.
            screen = Commands("press X 2", "confirm", "press X 4", "confirm", "screen");
            Assert.Contains("node Look Out at (0, 0): inputs none; outputs none; actions Message (X 2)", screen);
            Assert.Contains("node Outcome at (400, 300): inputs Immediate (X 3); outputs none; actions Counters (X 4)", screen);

            // Leaving the editor and clicking Marked Spot runs the edited sequence. It must still
            // show the window message and walk the hero.
            screen = Commands("edit", "click Marked Spot", "wait 0.2", "screen");
            Assert.DoesNotContain("node editor", screen);
            Assert.Contains("Message: You look out of the hall window.", screen);
            Assert.Contains("Ready + Walk, moving", screen);
            Assert.Empty(Engine.Exceptions);
        }
    
        private static LiveHeroData Leader
        {
            get { return GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader; }
        }

        [Fact]
        public void D2_MessageQueuesItsLinesAndFinishesAfterTheLast()
        {
            EnterHall();

            // The two message lines queue one after another. Outcome Notice Read stays 0 until the
            // last line is dismissed.
            Host.Click("Notice Board");
            Host.Wait(0.2f);
            Assert.Equal("Notice: the hall keeper is Bec Noir.", MessageText);
            NextMessage();
            Assert.Equal("Ring the bell to begin.", MessageText);
            Assert.Equal(0, Value("Outcome Notice Read"));
            NextMessage();

            Assert.Null(MessageText);
            Assert.Equal(1, Value("Outcome Notice Read"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ActionsWithNothingToWaitForFinishAndATeleportLeavesNoClickCatcher()
        {
            EnterHall();
            // Kit.Set fills the action's private fields by name, pairing each field name with the
            // value after it. The move is an instant teleport to Hall Entrance with no animation.
            MovementAction teleport = Kit.Set(new MovementAction(), "_object", "Hero", "_targetDestination", "Hall Entrance", "_anim", "", "_teleportMove", true);
            foreach (OutcomeActionBase action in new OutcomeActionBase[] { OutcomeData.Message(),
                Kit.Asset<OutcomeActionChangeHero>("Change Hero", "FrontFloorMarkerOverride", "No Front", "RearFloorMarkerOverride", "No Rear"),
                Kit.Asset<OutcomeActionMovement>("Movement", "ActivateClickCatcherForMove", true, "MovementActions", new[] { teleport }) })
            {
                // Each of the three actions runs in its own sequence ahead of a tally node. A
                // tally of 3 shows that each action finished without waiting on the player.
                new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Then Tally", true, Kit.OutcomeNode("Act", 0f, null, action),
                    Kit.OutcomeNode("Tally", 0f, null, OutcomeData.Counters(OutcomeData.Change(GameData.Counter("Outcome Tally"), CounterChangeType.Increment)))) }.RunSequence();
            }
            Host.Wait(0.2f);

            Assert.Equal(3, Value("Outcome Tally"));
            // The teleport must leave the hero near x -3 and must not leave the click catcher
            // active.
            Assert.Equal(-3f, AdventureCore.SceneManager.instance.CurrentHero.transform.position.x, 1);
            Assert.False(GameManager.instance.Hud.IsClickCatcherActive());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_InventoryGivesItemsAbilitiesDevicesTrialItemsAndToAnotherHero()
        {
            EnterHall();
            // The unlock-order counter is reset to 0 first, so it must read exactly 1 after the
            // chest.
            GameData.Counter("Hall Evidence Unlock Order").Set(0);

            Host.Click("Supply Chest");
            Host.Wait(0.2f);

            Assert.Equal(HeroNum.Joey, Leader.Hero);
            Assert.True(Leader.HasItems(new[] { GameData.Item("Hall Lantern") }));
            Assert.False(Leader.HasItems(new[] { GameData.Item("Flashlight") }));
            Assert.False(Leader.HasItems(new[] { GameData.Item("Hall Map") }));
            Assert.True(Leader.HasAbilities(new[] { GameData.Ability("Hall Whistle") }));
            Assert.True(Leader.HasDevices(new[] { GameData.Ability("Hall Radio") }));
            Assert.True(GameManager.instance._dynamicDataManager.GetHero((int)HeroNum.Jude).HasItems(new[] { GameData.Item("Hall Map") }));
            Assert.Equal(1, OutcomeData.HallEvidence.UnlockOrderCounter.GetValue());
            Assert.NotNull(GameObject.Find("Hall Radio Icon(Clone)"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_CountersIncrementDecrementSetAndReset()
        {
            EnterHall();
            // Outcome Tally Spent starts at 3, so a final 0 shows that it was reset. Tally must
            // read 1 and Tally Mark 7.
            GameData.Counter("Outcome Tally Spent").Set(3);

            Host.Click("Tally Stone");
            Host.Wait(0.2f);

            Assert.Equal(1, Value("Outcome Tally"));
            Assert.Equal(7, Value("Outcome Tally Mark"));
            Assert.Equal(0, Value("Outcome Tally Spent"));
            Assert.False(HotspotSequence("Tally Stone").IsSequenceRunning());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ChangeSceneForcedWithoutFadeReloadsTheActiveScene()
        {
            EnterHall();
            AdventureCore.SceneManager hall = AdventureCore.SceneManager.instance;

            Host.Click("Hall Lever");
            Host.Wait(0.1f);
            // Checked 0.1 s after the lever, the fader must still be inactive, so no fade ran.
            Assert.False(Kit.Get<Graphic>(SceneWrangler.instance, "_fader").gameObject.activeInHierarchy);
            Host.Wait(1f);

            // A different SceneManager instance is active, and the old one compares false, so it
            // was destroyed. Active and last scene are both the hall, so the hall was reloaded.
            Assert.NotSame(hall, AdventureCore.SceneManager.instance);
            Assert.False(hall);
            Assert.Equal(Scenes.OutcomeHall, SceneWrangler.instance.ActiveScene);
            Assert.Equal(Scenes.OutcomeHall, SceneWrangler.instance.LastScene);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_FadeOutThenFadeInAfterTheDelay()
        {
            EnterHall();
            Graphic fader = Kit.Get<Graphic>(SceneWrangler.instance, "_fader");

            Host.Click("Lamp");
            // At 0.7 s the screen is fully faded out. By 2.2 s the fader is off and the sequence
            // has ended.
            Host.Wait(0.7f);
            Assert.True(fader.gameObject.activeInHierarchy);
            Assert.Equal(1f, fader.canvasRenderer.GetAlpha());
            Host.Wait(1.5f);

            Assert.False(fader.gameObject.activeInHierarchy);
            Assert.False(HotspotSequence("Lamp").IsSequenceRunning());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_SoundPlaysLocalWorldTargetAndLoopedSoundsThenTheHushStopsThem()
        {
            EnterHall();
            AudioSource musicBox = GameObject.Find("Music Box").GetComponent<AudioSource>();
            AudioSource fountain = GameObject.Find("Fountain").GetComponent<AudioSource>();
            AudioSource chimes = GameObject.Find("Wind Chimes").GetComponent<AudioSource>();
            AudioSourceManager sounds = GameManager.instance.AudioSourceManager;

            Host.Click("Music Box Key");
            Host.Wait(0.2f);
            Assert.True(musicBox.isPlaying);
            Assert.True(fountain.isPlaying);
            Assert.True(chimes.isPlaying);
            Assert.Equal(GameManager.instance._saveManager.Options.EffectsVolume, chimes.volume);
            // The chime clip is read from the first action of the Hush Bell's first node, the same
            // sound that bell later stops.
            AudioClip chime = ((OutcomeActionSound)((OutcomeBase)HotspotSequence("Hush Bell").Sequence.nodes[0]).ActionsList[0]).WorldSoundStop;
            Assert.True(sounds.SoundIsPlaying(chime));
            // After 1.5 s the chime has ended and counted once, while the looped fountain keeps
            // playing.
            Host.Wait(1.5f);
            Assert.Equal(1, Value("Outcome Chime Ended"));
            Assert.True(fountain.isPlaying);

            Host.Click("Music Box Key");
            Host.Wait(0.2f);
            // The Hush Bell must stop both the fountain and the chime. The test expects Chime
            // Ended to stay at 1, so the stopped chime does not count a second end.
            Host.Click("Hush Bell");
            Host.Wait(2f);
            Assert.False(fountain.isPlaying);
            Assert.False(sounds.SoundIsPlaying(chime));
            Assert.Equal(1, Value("Outcome Chime Ended"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_PolynavSetsTheLeadersAgent()
        {
            EnterHall();

            Host.Click("Speed Rune");
            Host.Wait(0.1f);

            PolyNavAgent agent = AdventureCore.SceneManager.instance.CurrentHero.PolyNavAgent;
            Assert.Equal(7f, agent.maxSpeed);
            Assert.Equal(0.3f, agent.stoppingDistance);
            Assert.Equal(1f, agent.slowingDistance);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_MovementWalksTheHeroAndFinishesOnArrival()
        {
            EnterHall();
            Hero hero = AdventureCore.SceneManager.instance.CurrentHero;

            Host.Click("Marked Spot");
            // Half a second in there is no message yet and the hero has a path. After arrival the
            // hero is at x 5, faces left and the message appears.
            Host.Wait(0.5f);
            Assert.Null(MessageText);
            Assert.True(hero.PolyNavAgent.hasPath);
            Host.Wait(3f);

            Assert.Equal(5f, hero.transform.position.x, 0);
            Assert.Equal(Facing.Left, hero.GetFacing());
            Assert.Equal("You look out of the hall window.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ChangeHeroUnlocksAddsAndRemovesAFollowerAndLocksSwitching()
        {
            EnterHall();
            HeroPortraitBar portraits = Object.FindObjectOfType<HeroPortraitBar>();

            Host.Click("Mirror");
            Host.Wait(0.2f);
            // The Mirror must bring in exactly one follower in the scene, matching the follower in
            // the stored party, unlock another hero and lock portrait switching. About a second
            // later all three are undone.
            Hero jude = Assert.Single(AdventureCore.SceneManager.instance.CurrentParty.PartyMembers);
            Assert.Equal(HeroNum.Jude, jude.hero);
            Assert.Contains(GameManager.instance._dynamicDataManager.GetHero((int)HeroNum.Jude), GameManager.instance._dynamicDataManager.CurrentParty.Followers);
            Assert.True(GameManager.instance._dynamicDataManager.GetHero((int)HeroNum.Xefros).Unlocked);
            Assert.True(portraits.DisableSwitching);
            Host.Wait(1.2f);

            Assert.Empty(AdventureCore.SceneManager.instance.CurrentParty.PartyMembers);
            Assert.Empty(GameManager.instance._dynamicDataManager.CurrentParty.Followers);
            Assert.False(portraits.DisableSwitching);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_UIHidesTheHudAndShowsTheChalkboardThenShowsTheHudWithAHeader()
        {
            EnterHall();
            GameObject fixtures = GameManager.instance.Hud.transform.Find("Fixtures").gameObject;
            GameObject chalkboard = GameManager.instance.Hud._chalkboardManager.gameObject;

            // The Curtain must hide the HUD fixtures and the Show UI button and show the
            // chalkboard. About a second later the HUD returns with a "Curtain up!" header.
            Host.Click("Curtain");
            Host.Wait(0.2f);
            Assert.False(fixtures.activeSelf);
            Assert.Null(GameObject.Find("Show UI"));
            Assert.True(chalkboard.activeSelf);
            Host.Wait(1.2f);

            Assert.True(fixtures.activeSelf);
            Assert.False(chalkboard.activeSelf);
            Assert.Contains("Curtain up!", GameObject.Find("HeaderMessage").GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_UtilitySetsAchievementEventCheckpointAutosaveTitleTimerThenLoadsAndSignsOff()
        {
            EnterHall();
            SaveManager saves = GameManager.instance._saveManager;
            string autosaves = System.IO.Path.Combine(DataPath, "Saves", "Autosaves");
            // Existing autosaves are deleted first, so the single-file check counts only the one
            // the Shrine makes.
            System.Array.ForEach(System.IO.Directory.GetFiles(autosaves), System.IO.File.Delete);
            // The hero is moved to (1, -3) so the leader's stored position proves the checkpoint
            // captured the current spot.
            AdventureCore.SceneManager.instance.CurrentHero.transform.position = new Vector3(1f, -3f, 0f);

            Host.Click("Shrine");
            Host.Wait(0.2f);
            // The achievement is read through the Steamworks stats API.
            Steamworks.SteamUserStats.GetAchievement("HALL_SHRINE_PRAYER", out bool achieved);
            Assert.True(achieved);
            Assert.NotNull(GameObject.Find("Shrine Glow"));
            Assert.Equal(new Vector3(1f, -3f, 0f), Leader.Position);
            Assert.True(saves.HasCheckpointSave());
            Assert.Single(System.IO.Directory.GetFiles(autosaves, "AUTOSAVE - *.sav"));
            Assert.True(saves.Options.altTitle);
            // The option must also be written to Options.json, not only changed in memory.
            Assert.Contains("\"altTitle\":true", System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "Options.json")));
            Assert.False(saves.IsAutosaveTimerRunning());

            // The Hourglass must reset the tally from 5 to 0 and start the autosave timer. The
            // Ledger then clears the checkpoint and writes one completion save.
            GameData.Counter("Outcome Tally").Set(5);
            Host.Click("Hourglass");
            Host.Wait(0.2f);
            Assert.Equal(0, Value("Outcome Tally"));
            Assert.True(saves.IsAutosaveTimerRunning());

            Host.Click("Ledger");
            Host.Wait(0.2f);
            Assert.False(saves.HasCheckpointSave());
            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(DataPath, "Saves"), "HSWAP ACT 2 COMPLETE SAVE *.sav"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_VFXActivatesTheNamedEffectAfterItsDelayAndFlashesTheScreen()
        {
            EnterHall();
            Animator sparkles = GameObject.Find("Hall Sparkles").GetComponent<Animator>();
            Animator flash = GameObject.Find("White Flash").GetComponent<Animator>();

            Host.Click("Sparkler");
            Host.Wait(0.2f);
            // The white flash plays at once, while the sparkles stay idle until their delay has
            // passed, which falls between 0.2 and 0.7 seconds.
            Assert.True(flash.GetCurrentAnimatorStateInfo(0).IsName("Play"));
            Assert.True(sparkles.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Host.Wait(0.5f);

            Assert.True(sparkles.GetCurrentAnimatorStateInfo(0).IsName("Burst"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_CustomRoutineRunsThroughActionMacroBeforeTheNodeFinishes()
        {
            EnterHall();

            Host.Click("Puzzle Box");
            Host.Wait(0.2f);
            // The custom routine's question shows first, and the puzzle counter stays 0 until the
            // message is dismissed. Only then does the node finish and the next message appear.
            Assert.Equal("The box asks: what opens with a click?", MessageText);
            Assert.Equal(0, Value("Outcome Puzzle Solved"));
            NextMessage();

            Assert.Equal(1, Value("Outcome Puzzle Solved"));
            Assert.Equal("The puzzle box falls open.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }
    
        [Fact]
        public void D2_AnimationSetsParametersByObjectNameAndFinishesWithTheHerosOneShot()
        {
            EnterHall();
            Animator puppet = GameObject.Find("Puppet Body").GetComponent<Animator>();

            Host.Click("Puppet Strings");
            Host.Wait(0.2f);
            // Parameters are set on the object found by name: a bool, an int 3 and a float 1.5.
            // The hero plays its one-shot throw, and the follow-up message waits about 1.6 seconds
            // for it to end.
            Assert.True(puppet.GetBool("Waving"));
            Assert.Equal(3, puppet.GetInteger("Pose"));
            Assert.Equal(1.5f, puppet.GetFloat("Speed"));
            Assert.True(puppet.GetCurrentAnimatorStateInfo(0).IsName("Bow"));
            Assert.True(AdventureCore.SceneManager.instance.CurrentHero.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("OneShot/Throw"));
            Assert.Null(MessageText);
            Host.Wait(1.6f);

            Assert.Equal("The puppet bows back.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_AnimationFloatParameterReadsTheSameUnderACommaDecimalCulture()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // Under de-DE, which uses a comma decimal separator, the float parameter must still
            // read 1.5. The original culture is restored in finally.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                EnterHall();
                Host.Click("Puppet Strings");
                Host.Wait(0.2f);
                Assert.Equal(1.5f, GameObject.Find("Puppet Body").GetComponent<Animator>().GetFloat("Speed"));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void D2_CameraPansToTheTargetWithExtentsOverrideThenTheCapReturnsToTheHero()
        {
            EnterHall();
            Camera camera = GameManager.instance.MainCamera;

            Host.Click("Telescope");
            // The telescope must swap the camera extents for its own, pan right past x 2 and zoom
            // to an orthographic size of 3. The cap must bring back the scene extents, size 5.4
            // and x 0.
            Host.Wait(1.5f);
            Assert.Equal("Telescope Extents", AdventureCore.SceneManager.instance.ActiveExtents.name);
            Assert.True(camera.transform.position.x > 2f);
            Assert.Equal(3f, camera.orthographicSize, 2);

            Host.Click("Telescope Cap");
            Host.Wait(0.5f);
            Assert.Equal("Camera Extents", AdventureCore.SceneManager.instance.ActiveExtents.name);
            Assert.Equal(5.4f, camera.orthographicSize, 2);
            Assert.Equal(0f, camera.transform.position.x, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ZoomEntersTheNamedCloseupEndsItAndShowsAPopup()
        {
            EnterHall();
            OutcomeSequence peephole = HotspotSequence("Peephole");

            Host.Click("Peephole");
            // The sequence is still running 0.1 s in. By 2 s the game is zoomed, the counter has
            // risen and the sequence has ended, so it finishes once the zoom is entered.
            Host.Wait(0.1f);
            Assert.True(peephole.IsSequenceRunning());
            Host.Wait(2f);
            Assert.True(AdventureCore.SceneManager.instance.isZoomed);
            Assert.Equal(1, Value("Outcome Peephole Looks"));
            Assert.False(peephole.IsSequenceRunning());

            Assert.True(Host.Click("Peephole Shutter"));
            Host.Wait(2f);
            Assert.False(AdventureCore.SceneManager.instance.isZoomed);

            // A popup zoom must switch the HUD state and show the named close-up sprite.
            Host.Click("Postcard Rack");
            Host.Wait(1f);
            Assert.Equal(HudState.PopupZoom, GameManager.instance.Hud.State);
            Assert.Equal("Postcard Close-up", Kit.Get<Image>(GameManager.instance.Hud._popupZoomManager, "PopupSprite").sprite.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_TrialShowsAndHidesTheCourtButtonsAndConvoImage()
        {
            EnterHall();
            TrialButtons court = GameManager.instance.Hud.CourtTrialButtons;

            // The court buttons and the conversation image appear with the evidence icon. After
            // about a second they are hidden again.
            Host.Click("Court Bell");
            Host.Wait(0.2f);
            Assert.True(court.CourtMenuButton.activeSelf);
            Assert.True(court.CourtHintButton.activeSelf);
            Assert.True(court.CourtDefenseButtons.activeSelf);
            Assert.True(court.CourtConvoImage.activeSelf);
            Assert.Same(OutcomeData.HallEvidence.IconSprite, court.CourtConvoIcon.sprite);
            Host.Wait(1.2f);

            Assert.False(court.CourtMenuButton.activeSelf);
            Assert.False(court.CourtHintButton.activeSelf);
            Assert.False(court.CourtConvoImage.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ChittrOpensAndClosesThePhone()
        {
            EnterHall();
            // The phone canvas opens and, about a second later, closes.
            GameObject phone = GameManager.instance.Hud.ChittrHandle.chittrCanvas;

            Host.Click("Phone");
            Host.Wait(0.2f);
            Assert.True(phone.activeInHierarchy);
            Host.Wait(1.2f);

            Assert.False(phone.activeInHierarchy);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_CutscenePlaysTheSceneMovieAndFinishesWhenItEnds()
        {
            EnterHall();
            MoviePlayer movie = AdventureCore.SceneManager.instance.SceneMoviePlayer;

            // The movie plays from the named path, and the follow-up message waits until it has
            // stopped.
            Host.Click("Projector");
            Host.Wait(0.5f);
            Assert.True(movie.IsPlaying);
            Assert.Equal("Movies/Hall Reel.mp4", movie._videoClipPath);
            Assert.Null(MessageText);
            Host.Wait(2.5f);

            Assert.False(movie.IsPlaying);
            Assert.Equal("The reel flaps to its end.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }
    
        /// <summary>
        /// Freezes the NPC manager's state into a new game state and picks the porter by Guid.
        /// Single throws if the porter is missing or listed twice.
        /// </summary>
        private static CrystalNPCStateData PorterState()
        {
            CrystalGameState state = new CrystalGameState();
            GameManager.instance.NPCManager.FreezeNPCState(ref state);
            return state.NPCData.Single(npc => npc.IdGuid == OutcomeData.Porter.Guid);
        }

        [Fact]
        public void D2_NPCGoalStartsTheGoalSequenceThenMovesTheNpcElsewhere()
        {
            EnterHall();

            Host.Click("Porter Call");
            Host.Wait(0.3f);
            // The porter is first placed at the lodge desk with its goal sequence active. Once the
            // sequence ends it faces left, and about half a second later it is moved to the attic
            // stairs.
            Assert.Equal("Porter Lodge", PorterState().Scene);
            Assert.Equal("Lodge Desk", PorterState().StartPosObject);
            Assert.Equal(GameData.Guid("NPCGoalSequence/Porter Rounds"), PorterState().ActiveSequenceGuid);
            Host.Wait(1.5f);
            Assert.Null(PorterState().ActiveSequenceGuid);
            Assert.Equal(Facing.Left, PorterState().FacingDir);
            Host.Wait(0.5f);

            Assert.Equal("Porter Attic", PorterState().Scene);
            Assert.Equal("Attic Stairs", PorterState().StartPosObject);
            Assert.Empty(Engine.Exceptions);
        }
    
        /// <summary>
        /// Returns null when there is no conversation window or its NPC line is not active and
        /// enabled, so tests can check that a line has disappeared.
        /// </summary>
        private static string ConversationLineText
        {
            get
            {
                ConversationUi window = GameManager.instance.Hud.GetActiveConversationUI();
                return window != null && window.NPCUILine.isActiveAndEnabled ? window.NPCUILine.Content.text : null;
            }
        }

        /// <summary>
        /// Return advances the conversation by one line, and half a second is allowed for the next
        /// line to show.
        /// </summary>
        private static void NextLine()
        {
            Host.Key(KeyCode.Return);
            Host.Wait(0.5f);
        }

        [Fact]
        public void D2_ConversationRunsToItsEndBeforeTheNodeFinishesAndPlaysALineVFX()
        {
            EnterHall();

            Host.Click("Chatterbox");
            Host.Wait(0.2f);
            // The line's VFX flashes the screen before the first line is read. The follow-up
            // message appears only after the last line, so the node waits for the conversation to
            // end.
            Assert.True(GameObject.Find("White Flash").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Play"));
            Host.Wait(1.8f);
            Assert.Equal("Hello, Bec Noir! Watch this.", ConversationLineText);
            NextLine();
            Assert.Equal("Ta-da.", ConversationLineText);
            Assert.Null(MessageText);
            NextLine();

            Assert.False(GameManager.instance.Hud.IsConversationActive());
            Assert.Equal("The chatterbox falls silent.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ConversationPicksTheFirstConditionalConversationThatHolds()
        {
            EnterHall();

            Host.Click("Gossip Stone");
            Host.Wait(2f);
            // With the tally at 0 the plain conversation is chosen. With the tally set to 9, the
            // next click must open the conversation whose condition now holds first.
            Assert.Equal("Plain Gossip", GameManager.instance.Hud.GetActiveConversation().name);
            NextLine();
            Host.Wait(0.5f);
            GameData.Counter("Outcome Tally").Set(9);

            Host.Click("Gossip Stone");
            Host.Wait(2f);
            Assert.Equal("Nine marks! You found the secret.", ConversationLineText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ConversationEndsTheActiveConversationOnItsNextLine()
        {
            EnterHall();

            Host.Click("Storyteller Seat");
            Host.Wait(2f);
            Assert.Equal("Once upon a time... oh, never mind.", ConversationLineText);
            // A single Return must end the active conversation and the sequence that started it.
            NextLine();

            Assert.Null(GameManager.instance.Hud.GetActiveConversation());
            Assert.False(HotspotSequence("Storyteller Seat").IsSequenceRunning());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void D2_ConversationTriggersTheHeroConversationWithTheFollower()
        {
            EnterHall();
            // The Mirror adds the follower that the Party Horn's hero conversation needs, so the
            // Party Chat conversation starts and the horn's sequence has ended.
            Host.Click("Mirror");
            Host.Wait(0.2f);

            Host.Click("Party Horn");
            Host.Wait(2f);

            Assert.Equal("Party Chat", GameManager.instance.Hud.GetActiveConversation().name);
            Assert.Equal("Jude and Joey huddle by the chatterbox.", ConversationLineText);
            Assert.False(HotspotSequence("Party Horn").IsSequenceRunning());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
