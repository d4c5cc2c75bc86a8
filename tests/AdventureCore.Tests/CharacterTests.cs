// Jobs G1-G6 (hero walking, party, NPCs, NPC goal sequences, scripted moves, one-shots) played in the host's backyard and street scenes.
using System.Linq;
using AdventureHost;
using UnityEngine;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Plays the host game through the backyard, the street and a few other scenes, and checks
    /// where the hero, the follower and the NPC Marvus stand, which way they face, their scale, and
    /// their animator states. Most tests start with EnterBackyard, which opens on the leader at
    /// (-8, -3) with a follower in the party. Movement is started by Host.Click or by ClickFloor,
    /// which turns a world point into a screen pixel. Checks then run either after fixed Host.Wait
    /// times or inside StepUntil, which steps frames until a condition holds. AssertAt tolerates
    /// 0.15 units on each axis by default. Every test ends by asserting that Engine.Exceptions is
    /// empty.
    /// </summary>
    public class CharacterTests : HostTest
    {
        private static Hero Leader
        {
            get { return SceneManager.instance.CurrentHero; }
        }

        private static Hero Follower
        {
            get { return SceneManager.instance.CurrentParty.GetAnyFollower(); }
        }

        private static NPC Marvus
        {
            get { return GameManager.instance.NPCManager.FindNPCInScene(CharacterData.Marvus); }
        }

        // New game, then through the first scene's back door: Joey arrives at the backyard's spawn point and Jude joins her.
        private static void EnterBackyard()
        {
            NewGame();
            Host.Click("Backyard Door");
            Host.Wait(3f);
        }

        // A click on a scene's floor at a world point: the main camera shows its orthographic size either side of its position on 1920x1080 pixels.
        private static void ClickFloor(string floor, float x, float y)
        {
            Camera camera = Camera.main;
            // Worked example: with size 5.4 this is 100 pixels per unit. A point at x 2 with the
            // camera at x 0 lands at pixel 960 + 200 = 1160.
            float pixelsPerUnit = 540f / camera.orthographicSize;
            Host.Click(floor, new Vector2(960f + (x - camera.transform.position.x) * pixelsPerUnit, 540f + (y - camera.transform.position.y) * pixelsPerUnit));
        }

        /// <summary>
        /// Checks x and y separately against the tolerance, so the allowed area is a square, not a
        /// circle. The z position is ignored.
        /// </summary>
        private static void AssertAt(float x, float y, Component thing, float tolerance = 0.15f)
        {
            Assert.True(Mathf.Abs(thing.transform.position.x - x) <= tolerance && Mathf.Abs(thing.transform.position.y - y) <= tolerance,
                thing.name + " at " + thing.transform.position + ", expected (" + x + ", " + y + ")");
        }

        /// <summary>
        /// Returns the first layer-0 state name the animator is currently in. First throws if no
        /// state name matches.
        /// </summary>
        private static string State(Animator animator)
        {
            return animator.runtimeAnimatorController.layers[0].states.Select(s => s.name).First(n => animator.GetCurrentAnimatorStateInfo(0).IsName(n));
        }

        // Runs frames until the condition holds (at most the given game time); false if it never did.
        private static bool StepUntil(System.Func<bool> condition, float seconds = 15f)
        {
            // The condition is checked before each frame step. After the time runs out it gets one
            // final check, so a condition that turns true on the last frame still returns true.
            for (float end = Time.time + seconds; Time.time < end; Engine.Step())
            {
                if (condition())
                {
                    return true;
                }
            }
            return condition();
        }

        private static void LoadQuicksaveFromStartMenu()
        {
            Host.Start();
            Host.Click("Load");
            Host.Wait(1f);
            // Picks the first save entry whose text begins with "QUICKSAVE" and clicks it by its
            // object name.
            Host.Click(Object.FindObjectsOfType<SaveGameDialogEntry>().First(e => e.Text.StartsWith("QUICKSAVE")).name);
            Host.Click("Load Save");
        }

        private static Animator Sprinkler(string head)
        {
            return GameObject.Find("Sprinkler " + head + " Head").GetComponent<Animator>();
        }

        [Fact]
        public void G1_HeroWalksToClickedPointsAndToAVerbsInteractionPosition()
        {
            EnterBackyard();
            Hero joey = Leader;
            AssertAt(-8f, -3f, joey);

            // From (-8, -3) to (2, -4) the path runs right and slightly down, so Facing is Right
            // and MoveDirection is South right away.
            ClickFloor("Backyard", 2f, -4f);
            Assert.True(joey.Animator.GetBool("Moving"));
            Assert.Equal((int)Facing.Right, joey.Animator.GetInteger("Facing"));
            Assert.Equal((int)MoveDir.South, joey.Animator.GetInteger("MoveDirection"));
            Host.Wait(3.5f);
            AssertAt(2f, -4f, joey);
            Assert.False(joey.Animator.GetBool("Moving"));
            // Lower on the floor the hero is drawn larger: at y -4 the scale is about 1.09 and the
            // sprite's z is about -0.65. At y 0 below, the scale is about 0.71 and z about +0.65.
            Assert.InRange(joey.transform.localScale.y, 1.08f, 1.1f);
            Assert.InRange(joey.SpriteTransform.localPosition.z, -0.67f, -0.63f);

            // A click at (0, 3.6) leaves the hero where it stood.
            ClickFloor("Backyard", 0f, 3.6f);
            Host.Wait(1f);
            AssertAt(2f, -4f, joey);

            ClickFloor("Backyard", -4f, 0f);
            Host.Wait(0.1f);
            Assert.Equal((int)Facing.Left, joey.Animator.GetInteger("Facing"));
            Assert.Equal((int)MoveDir.North, joey.Animator.GetInteger("MoveDirection"));
            Host.Wait(3f);
            AssertAt(-4f, 0f, joey);
            Assert.InRange(joey.transform.localScale.y, 0.7f, 0.72f);
            Assert.InRange(joey.SpriteTransform.localPosition.z, 0.63f, 0.67f);

            // Clicking the shed walks the hero to its interaction spot at (-6, 0) and turns it
            // left before the shed's message shows.
            Host.Click("Shed");
            Host.Wait(2f);
            AssertAt(-6f, 0f, joey);
            Assert.Equal(Facing.Left, joey.GetFacing());
            Assert.Contains("Message: The shed door creaks open.", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G1_ScaleFollowsTheThreePointHandlerInTheStreet()
        {
            EnterBackyard();
            Host.Click("Yard Gate");
            Host.Wait(12f);
            Assert.Equal(Scenes.Street, SceneWrangler.instance.ActiveScene);
            AssertAt(-7f, -3f, Leader);
            // On arrival in the street at y -3 the scale is 1.02. Walking up to y -1 lowers it to
            // about 0.82.
            Assert.Equal(1.02f, Leader.transform.localScale.y, 3);
            ClickFloor("Street", 0f, -1f);
            Host.Wait(3f);
            Assert.InRange(Leader.transform.localScale.y, 0.81f, 0.83f);
            Assert.Empty(Engine.Exceptions);
        }

        // Xefros's hive holds a perspective map: its red channel, not the floor markers' straight line, gives the scale where the hero stands.
        [Fact]
        public void G1_ScaleFollowsThePerspectiveMapsRedChannelInTheHive()
        {
            NewGame();
            Host.Click("Hive Hatch");
            Host.Wait(3f);
            // On arrival the hero's scale is 0.93 at (5, -3), read from the debug text on the
            // screen.
            Assert.Contains("Joey(Clone): (5.00, -3.00) facing Left, scale 0.93,", Host.Screen());
            ClickFloor("Hive Floor", -3f, -4f);
            Host.Wait(7f);
            AssertAt(-3f, -4f, Leader);
            Assert.InRange(Leader.transform.localScale.y, 0.77f, 0.8f);
            // Moving the transform directly still updates the scale within one wait.
            Leader.transform.position = new Vector3(-9.9f, -5.5f, 0f);
            Host.Wait(0.1f);
            Assert.InRange(Leader.transform.localScale.y, 0.6f, 0.65f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G1_PausedHeroIgnoresClicksAndFrozenHeroActsWhereItStands()
        {
            EnterBackyard();
            Hero joey = Leader;
            // For the one-second pause a floor click is ignored. A click after 1.1 s moves the
            // hero past x -7.
            joey.PauseAllActions(1f);
            ClickFloor("Backyard", 0f, -3f);
            Host.Wait(0.5f);
            AssertAt(-8f, -3f, joey);
            Host.Wait(0.6f);
            ClickFloor("Backyard", 0f, -3f);
            Host.Wait(0.5f);
            Assert.True(joey.transform.position.x > -7f);

            // A completely frozen hero does not move for the shed, but the shed's action still
            // runs.
            SceneManager.instance.FreezeHeroComplete();
            Vector3 frozenAt = joey.transform.position;
            Host.Click("Shed");
            Host.Wait(0.5f);
            Assert.Equal(frozenAt, joey.transform.position);
            Assert.Contains("Message: The shed door creaks open.", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G1_WalkStepsPlayTheFloorMaterialsClipInTheLeaderOrFollowerGroup()
        {
            EnterBackyard();
            ClickFloor("Backyard", -5f, -3f);
            // The first short walk stays on wood and plays one leader and one follower step. The
            // longer walk east crosses generic and grass floors. Once both have stopped, no step
            // plays for a full second.
            Assert.Equal(new[] { "Step Wood Follower Footsteps", "Step Wood Leader Footsteps" }, StepsHeard(2f));
            ClickFloor("Backyard", 6f, -3f);
            string[] steps = StepsHeard(5f);
            Assert.Contains("Step Generic Leader Footsteps", steps);
            Assert.Contains("Step Grass Leader Footsteps", steps);
            Assert.Contains("Step Grass Follower Footsteps", steps);
            Assert.Empty(StepsHeard(1f));
            Assert.Empty(Engine.Exceptions);
        }

        private static string[] StepsHeard(float seconds)
        {
            System.Collections.Generic.HashSet<string> heard = new System.Collections.Generic.HashSet<string>();
            // The condition always returns false, so StepUntil runs the whole time and collects
            // each playing step's name along the way.
            StepUntil(() =>
            {
                heard.UnionWith(PlayingSteps());
                return false;
            }, seconds);
            return heard.OrderBy(n => n).ToArray();
        }

        private static string[] PlayingSteps()
        {
            // Each name joins the clip name and the mixer group name, so the same clip heard in
            // the leader and follower groups counts as two entries.
            return GameObject.Find("Footstep SFX").GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying)
                .Select(s => s.clip.name + " " + s.outputAudioMixerGroup.name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void G2_JudeFollowsJoeyUntilTheSwitchThenLeadsAndTheStreetTintsThem()
        {
            EnterBackyard();
            Hero joey = Leader;
            Hero jude = Follower;
            Assert.Equal(HeroNum.Jude, jude.hero);
            ClickFloor("Backyard", 2f, -2f);
            Host.Wait(4f);
            // When the leader faces right, the follower stops 0.9 to its left, faces the same way,
            // and sorts one order below the leader.
            AssertAt(joey.transform.position.x - 0.9f, -2f, jude);
            Assert.Equal(Facing.Right, jude.GetFacing());
            Assert.Equal(jude.SpriteRenderer.sortingOrder + 1, joey.SpriteRenderer.sortingOrder);

            Vector3 joeyAt = joey.transform.position;
            Vector3 judeAt = jude.transform.position;
            // Clicking the portrait swaps leader and follower at once without moving either of
            // them. Within two seconds the new follower takes the spot 0.9 to the left of the new
            // leader.
            Assert.True(Host.Click("Jude Portrait"));
            Assert.Same(jude, Leader);
            Assert.Same(joey, Follower);
            Assert.Equal(joeyAt, joey.transform.position);
            Assert.Equal(judeAt, jude.transform.position);
            Host.Wait(2f);
            AssertAt(judeAt.x - 0.9f, judeAt.y, joey);

            Host.Click("Yard Gate");
            Host.Wait(6f);
            Assert.Equal(Scenes.Street, SceneWrangler.instance.ActiveScene);
            // Entering the street gives both heroes the same warm tint.
            Assert.Equal(new Color(1f, 0.8f, 0.6f), Leader.SpriteRenderer.color);
            Assert.Equal(new Color(1f, 0.8f, 0.6f), Follower.SpriteRenderer.color);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G2_FollowerTakesTheSideGivenByFacingStaysWhenLockedAndFacesTheLeader()
        {
            EnterBackyard();
            ClickFloor("Backyard", 0f, -2f);
            Host.Wait(4f);
            ClickFloor("Backyard", -2f, -2f);
            Host.Wait(2f);
            Assert.Equal(Facing.Left, Leader.GetFacing());
            // When the leader faces left, the follower stands 0.9 to its right.
            AssertAt(Leader.transform.position.x + 0.9f, -2f, Follower);
            Assert.Equal(Facing.Left, Follower.GetFacing());

            // While the follower is locked it stays at its locked spot. It still turns toward the
            // leader: left while the leader is at the porch steps, right once the leader has
            // walked to the garden bench.
            SceneManager.instance.CurrentParty.LockFollowerMovement(Vector3.zero);
            Vector3 lockedAt = Follower.transform.position;
            GameManager.instance.HeroWalkToPosition(GameObject.Find("Porch Steps").transform);
            Host.Wait(2f);
            Assert.Equal(lockedAt, Follower.transform.position);
            Assert.Equal(Facing.Left, Follower.GetFacing());
            GameManager.instance.HeroWalkToPosition(GameObject.Find("Garden Bench").transform);
            Host.Wait(0.5f);
            Assert.True(Leader.IsMoving());
            Assert.False(Follower.Animator.GetBool("Moving"));
            Host.Wait(3f);
            Assert.Equal(lockedAt, Follower.transform.position);
            Assert.Equal(Facing.Right, Follower.GetFacing());

            // The shed's interaction moves both heroes to fixed spots, (-6, 0) and (-7.5, -0.5).
            Host.Click("Shed");
            Host.Wait(4f);
            AssertAt(-6f, 0f, Leader);
            AssertAt(-7.5f, -0.5f, Follower);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G2_AHideHeroSceneHidesTheLeaderWithoutFollowersOnArrival()
        {
            NewGame();
            // The handler runs on each scene load and sets _hideHero on the scene manager, so the
            // next scene loads with it set.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Kit.Set(SceneManager.instance, "_hideHero", true);
            Host.Click("Data Room Door");
            Host.Wait(3f);
            Assert.False(Leader.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G2_RidingTheGardenLiftMovesLeaderAndFollowerUp()
        {
            EnterBackyard();
            Animator lift = GameObject.Find("Garden Lift").GetComponent<Animator>();
            Host.Click("Garden Lift");
            // Waits for the lift animator to reach Ride and records both heroes' positions at that
            // frame.
            Assert.True(StepUntil(() => State(lift) == "Ride"));
            Vector3 leaderAt = Leader.transform.position;
            Vector3 followerAt = Follower.transform.position;
            // For 0.9 s nothing moves. By 1.1 s the leader is exactly 3 higher and the follower is
            // within 0.1 of the same rise.
            Host.Wait(0.9f);
            Assert.Equal(leaderAt, Leader.transform.position);
            Host.Wait(0.2f);
            Assert.Equal(leaderAt + new Vector3(0f, 3f, 0f), Leader.transform.position);
            Assert.InRange(Follower.transform.position.y, followerAt.y + 2.9f, followerAt.y + 3.1f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G3_NPCManagerPlacesHidesStoresAndRestoresMarvus()
        {
            EnterBackyard();
            // On entry Marvus stands at (3, -1.5) facing left. After the whistle he is at (-4,
            // 0.5) facing right.
            AssertAt(3f, -1.5f, Marvus, 0.01f);
            Assert.Equal(Facing.Left, Marvus.GetFacing());
            Host.Click("Whistle");
            Host.Wait(8f);
            AssertAt(-4f, 0.5f, Marvus, 0.01f);
            Assert.Equal(Facing.Right, Marvus.GetFacing());
            Host.Key(KeyCode.Return);

            Host.Click("Yard Gate");
            Host.Wait(7f);
            Assert.Equal(Scenes.Street, SceneWrangler.instance.ActiveScene);
            // In the street Marvus is inactive. Coming back to the backyard, and loading the
            // quicksave taken there, both put him back at his moved place and facing.
            Assert.False(Marvus.gameObject.activeSelf);
            Host.Click("Street Gate");
            Host.Wait(4f);
            Assert.Equal(Scenes.Backyard, SceneWrangler.instance.ActiveScene);
            AssertAt(-4f, 0.5f, Marvus, 0.01f);
            Assert.Equal(Facing.Right, Marvus.GetFacing());

            Host.Key(KeyCode.F2);
            LoadQuicksaveFromStartMenu();
            Host.Wait(4f);
            Assert.Equal(Scenes.Backyard, SceneWrangler.instance.ActiveScene);
            AssertAt(-4f, 0.5f, Marvus, 0.01f);
            Assert.Equal(Facing.Right, Marvus.GetFacing());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G3_IdleInterruptFiresAfterFiveToTenSecondsOnlyWhileIdle()
        {
            EnterBackyard();
            Animator talk = Marvus.Animator;
            // Skips the first interrupt and any idle already in progress, then times a full
            // stretch of Idle until the next "Oneshot One". The 10.1 bound leaves one frame of
            // slack over ten seconds.
            Assert.True(StepUntil(() => State(talk) == "Oneshot One"));
            Assert.True(StepUntil(() => State(talk) == "Idle"));
            float idleSince = Time.time;
            Assert.True(StepUntil(() => State(talk) == "Oneshot One", 11f));
            Assert.InRange(Time.time - idleSince, 5f, 10.1f);

            // While walking the interrupt is off: _IdleActive is false and the state stays Walk
            // for two more seconds.
            Host.Click("Dinner Bell");
            Host.Wait(2.5f);
            Assert.Equal("Walk", State(talk));
            Assert.False(talk.GetBool("_IdleActive"));
            Host.Wait(2f);
            Assert.Equal("Walk", State(talk));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G3_TalkingToMarvusPausesHisBrainAndPlaysATalkPerEmotionUntilTalkDone()
        {
            EnterBackyard();
            Animator talk = Marvus.Animator;
            // Two animators are read: Marvus.Animator gives the talk states, and the component on
            // his own object gives the "Paused" and "Wander" states.
            Animator brain = Marvus.GetComponent<Animator>();
            Assert.True(talk.GetBool("TalkOneHasIntro"));
            Assert.False(talk.GetBool("TalkTwoHasIntro"));
            Host.Click("Marvus");
            Host.Wait(4f);
            // Worked value: the leader stops at 3 - 1.5 * 0.85 = 1.725, left of Marvus, and the
            // two face each other.
            AssertAt(3f - 1.5f * 0.85f, -1.5f, Leader);
            Assert.Equal(Facing.Left, Marvus.GetFacing());
            Assert.Equal(Facing.Right, Leader.GetFacing());
            Assert.Same(CharacterData.MarvusChat, GameManager.instance.Hud.GetActiveConversation());
            Assert.Equal("Paused", State(brain));

            Host.Click("Next Line");
            // The first line plays the Talk One intro before its loop, because TalkOneHasIntro is
            // true. Talk Two has no intro, so the next line goes straight to its loop.
            Assert.True(StepUntil(() => State(talk) == "Talk One Intro", 3f));
            Assert.True(StepUntil(() => State(talk) == "Talk One Loop", 1f));
            Host.Wait(1f);
            Host.Click("Next Line");
            Assert.True(StepUntil(() => State(talk) == "Talk Two Loop", 3f));
            Assert.Equal("Paused", State(brain));
            Host.Wait(1f);
            Host.Click("Next Line");
            // After the last line the talk animator returns to Idle and the other animator goes
            // back to Wander.
            Assert.True(StepUntil(() => State(talk) == "Idle", 3f));
            Assert.True(StepUntil(() => State(brain) == "Wander", 1f));
            Assert.False(Marvus.IsSpeaking());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G3_AnEmotionWithoutItsTalkFallsBackToTheFirstAndBlockTalkSilences()
        {
            EnterBackyard();
            ConversationSpeaker speaker = Marvus.GetComponent<ConversationSpeaker>();
            Animator talk = Marvus.Animator;
            // Emotion 6 plays Talk One Intro, the state that emotion is expected to fall back to.
            speaker.TriggerSpeakerAnim(6);
            Host.Wait(0.1f);
            Assert.Equal("Talk One Intro", State(talk));
            speaker.StopSpeakingAnim();
            Host.Wait(1f);
            Assert.Equal("Idle", State(talk));

            // With BlockTalk set, triggering a talk leaves the animator in Idle and IsSpeaking
            // false.
            talk.SetBool("BlockTalk", true);
            speaker.TriggerSpeakerAnim(2);
            Host.Wait(0.1f);
            Assert.Equal("Idle", State(talk));
            Assert.False(Marvus.IsSpeaking());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G3_ApproachedFromHisOtherSideMarvusTurnsToFaceTheHero()
        {
            EnterBackyard();
            ClickFloor("Backyard", 7f, -1.5f);
            Host.Wait(4.5f);
            Host.Click("Marvus");
            Host.Wait(2f);
            // Worked value: approached from the east, the leader stops at 3 + 1.275 = 4.275, and
            // the interaction point's local offset reads +1.5.
            AssertAt(3f + 1.5f * 0.85f, -1.5f, Leader);
            Assert.Equal(Facing.Right, Marvus.GetFacing());
            Assert.Equal(Facing.Left, Leader.GetFacing());
            Assert.Equal(new Vector3(1.5f, 0f, 0f), Marvus.CharInteractable.InteractionPosition.localPosition);
            Assert.Same(CharacterData.MarvusChat, GameManager.instance.Hud.GetActiveConversation());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G4_EntriesWithoutAMoveEndAtTheirPlaceAndFinishTheSequence()
        {
            EnterBackyard();
            NPCGoalSequence stay = ScriptableObject.CreateInstance<NPCGoalSequence>();
            stay.NPCTarget = CharacterData.Marvus;
            stay.Entries = new System.Collections.Generic.List<NPCGoalSequence.GoalEntry>
            {
                new NPCGoalSequence.GoalEntry { SceneName = Scenes.Backyard, SequenceDuration = 0.5f, StartingLocation = "" },
                new NPCGoalSequence.GoalEntry { SceneName = Scenes.Street, SequenceDuration = 0.5f, StartingLocation = "Street Corner", EndFacingDir = Facing.Left }
            };
            stay.StartSequence();
            Host.Wait(2f);
            // Both entries run out within two seconds, and the active index stands at 2 with the
            // list of two entries.
            Assert.Equal(2, stay.GetSequenceStatus().ActiveEntryIndex);
            // The stored start position for Marvus becomes the second entry's StartingLocation,
            // even though that entry is in the street and the test stays in the backyard.
            Assert.Equal("Street Corner", Kit.Get<System.Collections.Generic.Dictionary<NPCId, NPCStateData>>(GameManager.instance.NPCManager, "_currentNPCData")[CharacterData.Marvus].StartPosObject);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G4_TheDinnerBellSendsMarvusToTheGateThenOnToTheBusStopInTheStreet()
        {
            EnterBackyard();
            ClickFloor("Backyard", 7f, -1f);
            Host.Wait(4.5f);
            Host.Click("Dinner Bell");
            // For 1.5 s after the bell Marvus stays put and cannot be interacted with. By 2.5 s he
            // is walking, and by 5.5 s he has left the backyard.
            Host.Wait(1.5f);
            AssertAt(3f, -1.5f, Marvus, 0.01f);
            Assert.False(Marvus.IsInteractable());
            Host.Wait(1f);
            Assert.True(Marvus.IsMoving());
            Host.Wait(3f);
            Assert.False(Marvus.gameObject.activeSelf);

            Host.Click("Yard Gate");
            Host.Wait(3f);
            Assert.Equal(Scenes.Street, SceneWrangler.instance.ActiveScene);
            Assert.True(Marvus.IsMoving());
            // Entering the street mid-errand finds him walking between x -5.5 and 5. He ends at
            // (6, -2.5) facing left and can be interacted with again.
            Assert.InRange(Marvus.transform.position.x, -5.5f, 5f);
            Host.Wait(6f);
            AssertAt(6f, -2.5f, Marvus);
            Assert.Equal(Facing.Left, Marvus.GetFacing());
            Assert.True(Marvus.IsInteractable());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G4_StartDelayHoldsMarvusFastForwardCatchesUpAndDurationPlacesHimAtTheGoal()
        {
            EnterBackyard();
            ClickFloor("Backyard", 7f, -1f);
            Host.Wait(4.5f);
            Host.Click("Dinner Bell");
            Host.Wait(1.9f);
            AssertAt(3f, -1.5f, Marvus, 0.01f);
            // Waits for the errand's second entry, then lets 1.5 s pass before the street is
            // loaded.
            Assert.True(StepUntil(() => CharacterData.Errands.GetSequenceStatus().ActiveEntryIndex == 1));
            Host.Wait(1.5f);
            float unloaded = 0f;
            Host.Click("Yard Gate");
            Assert.True(StepUntil(() =>
            {
                NPCGoalSequence.SequenceStatus status = CharacterData.Errands.GetSequenceStatus();
                // Keeps the latest FastForwardTime until EntryStarted turns true. On that frame
                // the earlier value is kept, so it holds the time caught up.
                unloaded = status.EntryStarted ? unloaded : status.FastForwardTime;
                return status.EntryStarted;
            }));
            Assert.True(unloaded > 1f);
            // Worked value: a catch-up of 1.5 s puts him at x -6 + 1.5 * 2 = -3, give or take 0.2.
            Assert.InRange(Marvus.transform.position.x, -6f + unloaded * 2f - 0.2f, -6f + unloaded * 2f + 0.2f);

            Host.Click("Street Gate");
            // A long stay back in the backyard lets the errand finish while the street is
            // unloaded. Returning to the street finds him already standing at the goal.
            Host.Wait(14f);
            Host.Click("Yard Gate");
            Host.Wait(8f);
            Assert.Equal(Scenes.Street, SceneWrangler.instance.ActiveScene);
            AssertAt(6f, -2.5f, Marvus, 0.01f);
            Assert.False(Marvus.IsMoving());
            Assert.Equal(Facing.Left, Marvus.GetFacing());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G4_ASaveMadeMidWalkResumesTheSameEntryFromTheSavedSpot()
        {
            EnterBackyard();
            ClickFloor("Backyard", 7f, -1f);
            Host.Wait(4.5f);
            Host.Click("Dinner Bell");
            Host.Click("Yard Gate");
            Host.Wait(11f);
            Assert.Equal(Scenes.Street, SceneWrangler.instance.ActiveScene);
            Assert.True(Marvus.IsMoving());
            Host.Key(KeyCode.F2);
            // Records his position right after F2. After loading, he has to appear within 0.1 of
            // that spot and walk again in the same entry, index 1.
            Vector3 savedAt = Marvus.transform.position;

            LoadQuicksaveFromStartMenu();
            Assert.True(StepUntil(() => Marvus != null && (Marvus.transform.position - savedAt).magnitude < 0.1f));
            Assert.True(StepUntil(() => Marvus.IsMoving(), 2f));
            Assert.Equal(1, CharacterData.Errands.GetSequenceStatus().ActiveEntryIndex);
            Host.Wait(8f);
            AssertAt(6f, -2.5f, Marvus);
            Assert.Equal(Facing.Left, Marvus.GetFacing());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G5_TheWhistleMovesHeroFollowerMarvusAndWheelbarrowThenOpensTheShed()
        {
            EnterBackyard();
            Host.Click("Whistle");
            // These checks run on the same frame as the click: Marvus and the wheelbarrow are
            // placed at once, while the heroes still have to walk.
            AssertAt(-4f, 0.5f, Marvus, 0.01f);
            Assert.Equal(Facing.Right, Marvus.GetFacing());
            AssertAt(6f, -2f, GameObject.Find("Wheelbarrow").transform, 0.01f);
            Assert.True(StepUntil(() => !Leader.IsMoving()));
            AssertAt(3f, -1.5f, Leader);
            Assert.Equal(Facing.Left, Leader.GetFacing());
            // The follower's spot is checked only within a box, while the leader's end point is
            // exact within the default tolerance.
            Assert.InRange(Follower.transform.position.x, -6.1f, -3.9f);
            Assert.InRange(Follower.transform.position.y, -4.8f, -3.6f);
            Assert.Equal(Facing.Right, Follower.GetFacing());

            // After the moves the sequence goes on to open the shed, with both heroes at the
            // shed's fixed spots.
            Host.Wait(4f);
            AssertAt(-6f, 0f, Leader);
            AssertAt(-7.5f, -0.5f, Follower);
            Assert.Contains("Message: The shed door creaks open.", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G6_TheTrampolineOneShotCallsBackWhenItsAnimationFinishes()
        {
            EnterBackyard();
            Animator oneShots = Leader.GetComponent<Animator>();
            Host.Click("Trampoline");
            Host.Wait(0.1f);
            // The one-shot starts within 0.1 s, and its callback message does not appear for at
            // least 1.1 s. By 2.1 s the animator is back in Ready and the message has shown.
            Assert.Equal("OneShot/Flail", State(oneShots));
            Host.Wait(1f);
            Assert.DoesNotContain("lands in a heap", Host.Screen());
            Host.Wait(1f);
            Assert.Equal("Ready", State(oneShots));
            Assert.Contains("Message: Joey lands in a heap.", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void G6_SprinklerTapSetsBoolTriggerFloatAndIntOnEveryAnimatorOfTheSprinkler()
        {
            EnterBackyard();
            Host.Click("Sprinkler Tap");
            // The bool, float and int are already set on both heads on the click's own frame. The
            // trigger's effect shows as Burst a frame later, then Spraying after a second.
            foreach (Animator head in new[] { Sprinkler("Left"), Sprinkler("Right") })
            {
                Assert.True(head.GetBool("Running"));
                Assert.Equal(2.5f, head.GetFloat("Pressure"));
                Assert.Equal(3, head.GetInteger("Heads"));
            }
            Host.Wait(0.1f);
            Assert.Equal("Burst", State(Sprinkler("Left")));
            Assert.Equal("Burst", State(Sprinkler("Right")));
            Host.Wait(1f);
            Assert.Equal("Spraying", State(Sprinkler("Left")));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
