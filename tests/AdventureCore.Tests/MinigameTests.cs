// Jobs K1-K3 (rhythm bee dance, its debug panel, rock lift) played through the host's minigame scenes, reached from the first scene.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AdventureHost;
using NAudio.Midi;
using RockMinigame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    public class MinigameTests : HostTest
    {
        /// <summary>
        /// Reads the static instance on every access, so after a scene reload it points at the new
        /// game. It can be null while the scene loads, which is why EnterBeeDance checks it before
        /// reading the stage index.
        /// </summary>
        private static RhythmMinigame Game
        {
            get { return RhythmMinigame.instance; }
        }

        /// <summary>
        /// Directory.CreateDirectory also succeeds when the folder already exists, so each read
        /// makes sure BeeDanceOverride exists under Application.dataPath and returns its full path.
        /// The K2 tests write override charts into it and read StageData.txt back from it.
        /// </summary>
        private string OverrideFolder
        {
            get { return Directory.CreateDirectory(Path.Combine(Application.dataPath, "BeeDanceOverride")).FullName; }
        }

        [Fact]
        public void K1_BeeDanceScoresHitsLoopsStagesAndEnds()
        {
            EnterBeeDance();
            MusicManager music = GameManager.instance.MusicManager;
            // Kit.Get reads the music manager's private current clip by name. At stage index 0,
            // before round 1, it must be the intro track.
            Assert.Equal(MinigameData.IntroMusic, Kit.Get<AudioClip>(music, "_currentClip"));
            StepUntil(() => Game.ActiveStageIndex == 1);
            Assert.Equal(MinigameData.Round1Music, Kit.Get<AudioClip>(music, "_currentClip"));
            Assert.True(music.ActiveSources.Any(s => s.clip == MinigameData.Round1Music && s.isPlaying));
            // At the first note exactly one bee visual is active. It must hover 4 units above
            // flower 1, within 0.2.
            Transform bee = Bees().Single(b => b.gameObject.activeSelf);
            Assert.InRange(Vector3.Distance(bee.position, Flower(1).transform.position + new Vector3(0f, 4f, 0f)), 0f, 0.2f);

            // Key 1 at stage time 0.75 hits flower 1's note. The bee must then sit on the flower
            // itself and be hidden once the stage time passes 1.1.
            PressAt(0.75, KeyCode.Alpha1);
            Assert.InRange(Vector3.Distance(bee.position, Flower(1).transform.position), 0f, 0.2f);
            StepUntil(() => Game.ActiveStageTime > 1.1);
            Assert.False(bee.gameObject.activeSelf);
            // The note at 1.25 is played by hovering the mouse over flower 3 rather than by a key.
            // Together with key 5 at 1.75 this makes three on-time hits, and 9 points means 3 per
            // perfect hit.
            HoverAt(1.25, "Flower 3");
            PressAt(1.75, KeyCode.Alpha5);
            Assert.Equal(9, Counter("Bee Dance Round 1 Score"));
            Assert.Contains("Round 1", HeaderText());
            // Nothing is pressed for the 2.25 note, so by stage time 2.5 the score drops by one to
            // 8. The music switches to the alternate round 1 clip, and the hit at 2.75 brings the
            // main clip back.
            StepUntil(() => Game.ActiveStageTime > 2.5);
            Assert.Equal(8, Counter("Bee Dance Round 1 Score"));
            Assert.Equal(MinigameData.Round1Alternate, Kit.Get<AudioClip>(music, "_currentClip"));
            PressAt(2.75, KeyCode.Alpha4);
            Assert.Equal(MinigameData.Round1Music, Kit.Get<AudioClip>(music, "_currentClip"));
            Assert.True(Kit.Get<RhythmScoreBar>(Game, "ScoreBar").MaskSprite.localScale.x < 1f);

            // Waiting past 3.9 and then for the stage time to fall below 1.0 catches the stage
            // clock wrapping into a second loop. The stage index stays 1 throughout.
            StepUntil(() => Game.ActiveStageTime > 3.9);
            StepUntil(() => Game.ActiveStageTime < 1.0);
            Assert.Equal(1, Game.ActiveStageIndex);
            StepUntil(() => Game.ActiveStageIndex == 2);
            // Score trace: 9 after three perfects, 8 after the missed 2.25 note, 11 after the 2.75
            // hit and 10 after the missed 3.25 note. The unplayed second loop then misses six
            // notes, leaving 4, which equals round 1's passing score of 4 shown in the debug
            // panel.
            Assert.Equal(4, Counter("Bee Dance Round 1 Score"));
            Assert.Equal(1, Counter("Bee Dance Rounds Passed"));
            Assert.Equal("Result Success", Result(1));
            Assert.Equal(1, Counter("Bee Dance Stages Ended"));
            Assert.Equal(MinigameData.Round2Music, Kit.Get<AudioClip>(music, "_currentClip"));

            StepUntil(() => Game.ActiveStageTime > 1.0);
            // Escape must set timeScale to 0, freeze the stage clock across a one-second wait and
            // leave no music source playing. A second Escape resumes, and over 0.1 seconds the
            // clock may advance by at most 0.2.
            Host.Key(KeyCode.Escape);
            Assert.Equal(0f, Time.timeScale);
            double paused = Game.ActiveStageTime;
            Host.Wait(1f);
            Assert.Equal(paused, Game.ActiveStageTime);
            Assert.DoesNotContain(music.ActiveSources, s => s.isPlaying);
            Host.Key(KeyCode.Escape);
            Host.Wait(0.1f);
            Assert.InRange(Game.ActiveStageTime, paused, paused + 0.2);
            Assert.Contains(music.ActiveSources, s => s.isPlaying);

            // Round 2 is left unplayed, so it fails and the game finishes with the music stopped.
            // Three seconds later the host is back in the first scene.
            StepUntil(() => Counter("Bee Dance Finished") == 1);
            Assert.Equal(1, Counter("Bee Dance Rounds Failed"));
            Assert.Equal("Result Fail", Result(2));
            Assert.DoesNotContain(music.ActiveSources, s => s.isPlaying);
            Host.Wait(3f);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K1_HitsAreJudgedByTheWindowsAroundTheNoteTime()
        {
            EnterBeeDance();
            StepUntil(() => Game.ActiveStageIndex == 1);

            // A press at 0.25, half a second before flower 1's 0.75 note, is ignored and shows no
            // result sprite. A press at 0.5, a quarter second early, is judged a miss.
            PressAt(0.25, KeyCode.Alpha1);
            Assert.Null(ResultVfx(1));
            PressAt(0.5, KeyCode.Alpha1);
            Assert.Equal("Miss", ResultVfx(1));
            // Key 3 at 1.1 is 0.15 early for the 1.25 note and is judged Good. Key 5 at 1.8 is
            // 0.05 late for the 1.75 note and is judged Perfect. The three judged presses sum to a
            // score of 5.
            PressAt(1.1, KeyCode.Alpha3);
            Assert.Equal("Good", ResultVfx(3));
            PressAt(1.8, KeyCode.Alpha5);
            Assert.Equal("Perfect", ResultVfx(5));
            Assert.Equal(5, Counter("Bee Dance Round 1 Score"));
            // Just past 0.15 after the unplayed 2.25 note on flower 2, no result shows yet. The
            // miss is expected a little later, and it lowers the score by one to 4.
            StepUntil(() => Game.ActiveStageTime > 2.25 + 0.15);
            Assert.Null(ResultVfx(2));
            StepUntil(() => ResultVfx(2) != null);
            Assert.Equal("Miss", ResultVfx(2));
            Assert.Equal(4, Counter("Bee Dance Round 1 Score"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K1_StageEndingEarlyPassesAtExactlyThePassingScore()
        {
            EnterBeeDance();
            // Stages[1] is reconfigured before round 1 starts. A passing score of 18 needs all six
            // notes perfect (6 × 3 = 18), the stage may end early, and it would otherwise loop
            // three times.
            RhythmMinigame.RhythmStageData round1 = Game.Stages[1];
            round1.PassingScore = 18;
            round1.EndStageEarly = true;
            round1.LoopCount = 3;
            StepUntil(() => Game.ActiveStageIndex == 1);
            float start = Time.time;

            double[] times = { 0.75, 1.25, 1.75, 2.25, 2.75, 3.25 };
            KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha3, KeyCode.Alpha5, KeyCode.Alpha2, KeyCode.Alpha4, KeyCode.Alpha6 };
            for (int i = 0; i < times.Length; i++)
            {
                PressAt(times[i], keys[i]);
            }
            StepUntil(() => Game.ActiveStageIndex == 2);

            // Elapsed time between 3.9 and 4.5 seconds is one loop of round 1, not three, so the
            // stage ends as soon as the score reaches exactly 18.
            Assert.InRange(Time.time - start, 3.9f, 4.5f);
            Assert.Equal(18, Counter("Bee Dance Round 1 Score"));
            Assert.Equal(1, Counter("Bee Dance Rounds Passed"));
            Assert.Equal(0, Counter("Bee Dance Rounds Failed"));
            Assert.Equal("Result Success", Result(1));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K1_DuplicateNoteWarningIsForTwoNotesAtOneTime()
        {
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            EnterBeeDance();
            // The override chart has one "time,target" entry per line, and two entries share time
            // 0.5. The chart is set before the restart, which is when it is expected to be read.
            Game.Stages[2].StageNoteData.SetOverrideChartData("0.5,1\n0.5,2\n1.0,2\n1.5,2\n");
            // Console output is captured only around the restart and is restored in finally, so a
            // failure cannot leave later tests writing into this log.
            Console.SetOut(log);
            try
            {
                Game.RestartGame();
                Host.Wait(0.1f);
            }
            finally
            {
                Console.SetOut(console);
            }

            // Only trimmed lines containing "Duplicate" are compared, including the double spaces
            // in the expected text. Exactly one warning must appear, although three entries share
            // target 2.
            Assert.Equal(new[] { "Warning: Duplicate note found at  1  stageNum  3" }, log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Contains("Duplicate")).ToArray());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K2_DebugPanelEditsSavesWinsAndReadsStageData()
        {
            EnterBeeDance();
            // The panel starts on stage 1, whose passing score is 4.
            Assert.Equal("1", Field("Stage Number"));
            Assert.Equal("4", Input("PassingScore").text);

            Assert.True(Host.Click("Next Stage"));
            Assert.Equal("2", Field("Stage Number"));
            Assert.Equal("9", Input("PassingScore").text);
            Assert.Equal("1", Input("LoopCount").text);
            // TypeText adds to the field's current "9", so the saved passing score becomes 97, as
            // the StageData.txt check confirms.
            Input("PassingScore").TypeText("7");
            // Win Game must pass both rounds and write StageData.txt with two lines, the second
            // holding the edited stage.
            Assert.True(Host.Click("Win Game"));
            StepUntil(() => Counter("Bee Dance Finished") == 1);

            Assert.Equal(2, Counter("Bee Dance Rounds Passed"));
            Assert.Equal(0, Counter("Bee Dance Rounds Failed"));
            string[] saved = File.ReadAllLines(Path.Combine(OverrideFolder, "StageData.txt"));
            Assert.Equal(2, saved.Length);
            Assert.Contains("\"PassingScore\":97", saved[1]);
            Host.Wait(3f);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);

            // Re-entering the game must load the saved 97 back into Stages[2] and show it in the
            // panel. Lose Game then fails both rounds and brings the passed counter back to 0.
            Assert.True(Host.Click("Bee Hive"));
            StepUntil(() => Game != null && Game.ActiveStageIndex == 0);
            Assert.Equal(97, Game.Stages[2].PassingScore);
            Assert.True(Host.Click("Next Stage"));
            Assert.Equal("97", Input("PassingScore").text);
            Assert.True(Host.Click("Lose Game"));
            Assert.Equal(0, Counter("Bee Dance Rounds Passed"));
            Assert.Equal(2, Counter("Bee Dance Rounds Failed"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K2_StartStageRestartsTheGameAtTheEditedStage()
        {
            EnterBeeDance();
            StepUntil(() => Game.ActiveStageIndex == 1);
            // Next Stage moves the panel's selection to stage 2 while round 1 plays. Start Stage
            // must restart the game at stage 2 with round 2 music, close the panel and leave
            // timeScale at 1.
            Host.Click("Next Stage");

            Assert.True(Host.Click("Start Stage"));
            StepUntil(() => Game.ActiveStageIndex != 1);

            Assert.Equal(2, Game.ActiveStageIndex);
            Assert.Equal(MinigameData.Round2Music, Kit.Get<AudioClip>(GameManager.instance.MusicManager, "_currentClip"));
            Assert.False(GameObject.Find("Debug Panel"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K2_OverrideChartsComeFromMidiNoteOnsOrTheCsvBesideIt()
        {
            // The MIDI file is type 1 with 96 ticks per quarter note. The tempo of 600000 µs per
            // quarter on track 0 makes 48 ticks equal 0.3 s, so note i at 48·(i+1) ticks falls at
            // 0.3·(i+1) s, from 0.3 to 2.1.
            MidiEventCollection midi = new MidiEventCollection(1, 96);
            midi.AddTrack();
            midi.AddTrack();
            midi.AddEvent(new TempoEvent(600000, 0), 0);
            // The test expects the six pitches 60 to 69 to load as targets 1 to 6, and pitch 72 to
            // load as -1.
            int[] notes = { 60, 62, 64, 65, 67, 69, 72 };
            for (int i = 0; i < notes.Length; i++)
            {
                // Each note is on channel 1 with velocity 100 and lasts 24 ticks. Its OffEvent is
                // added as well, and the seven entries expected show that only the note-ons become
                // chart entries.
                NoteOnEvent on = new NoteOnEvent(48 * (i + 1), 1, notes[i], 100, 24);
                midi.AddEvent(on, 1);
                midi.AddEvent(on.OffEvent, 1);
            }
            midi.PrepareForExport();
            MidiFile.Export(Path.Combine(OverrideFolder, "BeatChartRound1.mid"), midi);
            // Round 2 has no MIDI file, so its chart must come from this CSV, giving targets 3 and
            // 4.
            File.WriteAllText(Path.Combine(OverrideFolder, "BeatChartRound2.csv"), "0.5,3\n1,4\n");
            EnterBeeDance();

            Assert.True(Host.Click("Load Override Beat Charts"));

            RhythmNoteSheet.NoteEntry[] round1 = Game.Stages[1].StageNoteData.NoteEntries.ToArray();
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, -1 }, round1.Select(n => n.NoteTargetIndex));
            Assert.Equal(new[] { 0.3f, 0.6f, 0.9f, 1.2f, 1.5f, 1.8f, 2.1f }, round1.Select(n => (float)Math.Round(n.NoteTime, 3)));
            Assert.Equal(new[] { 3, 4 }, Game.Stages[2].StageNoteData.NoteEntries.Select(n => n.NoteTargetIndex));
            StepUntil(() => Game.ActiveStageIndex == 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K2_MidiNotesEndedByZeroVelocityNoteOnsLoadOnceWithTheirTimesInACommaLocale()
        {
            // This is a type 0, single-track file whose notes are ended by a note-on with velocity
            // 0 instead of a note-off. Each note must still load once, at 0.3, 0.6 and 0.9 s.
            MidiEventCollection midi = new MidiEventCollection(0, 96);
            midi.AddEvent(new TempoEvent(600000, 0), 0);
            for (int i = 0; i < 3; i++)
            {
                midi.AddEvent(new NoteEvent(48 * (i + 1), 1, MidiCommandCode.NoteOn, 60 + 2 * i, 100), 0);
                midi.AddEvent(new NoteEvent(48 * (i + 1) + 24, 1, MidiCommandCode.NoteOn, 60 + 2 * i, 0), 0);
            }
            midi.PrepareForExport();
            MidiFile.Export(Path.Combine(OverrideFolder, "BeatChartRound1.mid"), midi);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. Loading under it must give the same note times
            // as the invariant culture, and the original culture is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                EnterBeeDance();
                Assert.True(Host.Click("Load Override Beat Charts"));
                Host.Wait(0.1f);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            RhythmNoteSheet.NoteEntry[] round1 = Game.Stages[1].StageNoteData.NoteEntries.ToArray();
            Assert.Equal(new[] { 1, 2, 3 }, round1.Select(n => n.NoteTargetIndex));
            Assert.Equal(new[] { 0.3f, 0.6f, 0.9f }, round1.Select(n => (float)Math.Round(n.NoteTime, 3)));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K3_RockLiftsHoversAndWinsOnTheSideItIsMovedTo()
        {
            RockMinigameController rock = EnterRockLift();
            Animator rockAnimator = GameObject.Find("Rock").GetComponent<Animator>();
            // Kit.Get reads the controller's private mixer field, so the test can check the
            // exposed volume parameters.
            UnityEngine.Audio.AudioMixer mixer = Kit.Get<UnityEngine.Audio.AudioMixer>(rock, "mixer");

            // Each Up Arrow click raises the animator's RockStage by one. After the second click
            // and a one-second wait, the rock's local y must be back at 0.
            Assert.True(Host.Click("Up Arrow"));
            Assert.Equal(1, rockAnimator.GetInteger("RockStage"));
            Assert.True(Host.Click("Up Arrow"));
            Assert.Equal(2, rockAnimator.GetInteger("RockStage"));
            Host.Wait(1f);
            Assert.Equal(0f, GameObject.Find("Rock").transform.localPosition.y, 2);
            Assert.True(Host.Click("Up Arrow"));
            Assert.True(rock.Lifted);
            // The side to play is taken from the first arrow that does not point down.
            Direction side = Kit.Get<RockArrow[]>(rock, "ArrowObjects").First(a => a.currentDirection != Direction.Down).currentDirection;
            Assert.True(rockAnimator.GetBool("Lifted"));
            Assert.Null(GameObject.Find("Up Arrow"));
            RockArrow[] arrows = Kit.Get<RockArrow[]>(rock, "ArrowObjects");
            Assert.All(arrows, a => Assert.True(a.gameObject.activeSelf));
            // Once lifted, every arrow must lie inside the box between the two marker objects, and
            // each pair must be at least 4 units apart.
            Vector3 upperLeft = GameObject.Find("Arrows Upper Left").transform.position, lowerRight = GameObject.Find("Arrows Lower Right").transform.position;
            Assert.All(arrows, a => Assert.InRange(a.GetPosition().x, upperLeft.x, lowerRight.x));
            Assert.All(arrows, a => Assert.InRange(a.GetPosition().y, lowerRight.y, upperLeft.y));
            Assert.All(arrows, a => Assert.All(arrows.Where(b => b != a), b => Assert.True(Vector2.Distance(a.GetPosition(), b.GetPosition()) >= 4f)));
            // While lifted the melody sits at -10 dB. Two clicks on the chosen side must raise it
            // to 0 and, after a second, move the rock 2.5 units to that side.
            mixer.GetFloat("MelodyVol", out float melody);
            Assert.Equal(-10f, melody);

            ClickArrow(rock, side);
            ClickArrow(rock, side);
            mixer.GetFloat("MelodyVol", out melody);
            Assert.Equal(0f, melody);
            Host.Wait(1f);
            Assert.Equal(side == Direction.Right ? 2.5f : -2.5f, GameObject.Find("Rock").transform.localPosition.x, 2);
            // Master volume is read before the winning clicks. Two more clicks on the same side
            // win, count the move only for that side and lower the master volume within half a
            // second.
            mixer.GetFloat("MasterVol", out float masterBefore);
            ClickArrow(rock, side);
            ClickArrow(rock, side);

            Assert.Equal(1, Counter("Rock Moved " + side));
            Assert.Equal(0, Counter(side == Direction.Right ? "Rock Moved Left" : "Rock Moved Right"));
            Host.Wait(0.5f);
            mixer.GetFloat("MasterVol", out float masterAfter);
            Assert.True(masterAfter < masterBefore);
            Host.Wait(3f);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K3_AWinByHoldingEndsTheHoverForGoodAndARestartGivesBackTheVolume()
        {
            RockMinigameController rock = EnterRockLift();
            UnityEngine.Audio.AudioMixer mixer = Kit.Get<UnityEngine.Audio.AudioMixer>(rock, "mixer");
            mixer.GetFloat("MasterVol", out float master);
            // Click-and-hold mode is turned on with a 0.2-second fall time, so a winning hold must
            // not let the rock fall back.
            rock.GameSettings.HoverClickAndHold = true;
            rock.GameSettings.HoverRockFallTime = 0.2f;
            for (int i = 0; i < 3; i++)
            {
                Host.Click("Up Arrow");
            }
            RockArrow arrow = Kit.Get<RockArrow[]>(rock, "ArrowObjects").First(a => a.currentDirection != Direction.Down);
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                // A pointer down with no pointer up holds the arrow. The win must arrive within 3
                // seconds, which StepUntil turns into 180 frames.
                EventSystem.current.SendPointerDown(arrow.gameObject);
                StepUntil(() => Counter("Rock Moved " + arrow.currentDirection) == 1, 3f);
                Host.Wait(0.3f);
            }
            finally
            {
                Console.SetOut(console);
            }

            // The log must not hold the canvas-still-running message, and the rock must stay
            // lifted after the 0.3-second wait. RestartGame must then restore the master volume to
            // its value before the win.
            Assert.DoesNotContain("Trying to run outcome canvas while canvas still running", log.ToString());
            Assert.True(rock.Lifted);
            rock.RestartGame();
            Host.Wait(0.1f);
            mixer.GetFloat("MasterVol", out float restarted);
            Assert.Equal(master, restarted);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K3_DownArrowOrTimeOutDropsTheRockAndTheLiftStartsOver()
        {
            RockMinigameController rock = EnterRockLift();
            Transform debris = rock.DebrisObject.transform;
            Animator animator = debris.GetComponent<Animator>();
            for (int i = 0; i < 3; i++)
            {
                Host.Click("Up Arrow");
            }
            Assert.True(rock.Lifted);

            // The Down arrow must drop the rock at once. Lifted becomes false, the melody goes to
            // -80 dB, RockStage returns to 0 and the arrows are removed. After a second the debris
            // rests at local y -2 and the Up Arrow is back.
            ClickArrow(rock, Direction.Down);
            Assert.False(rock.Lifted);
            Kit.Get<UnityEngine.Audio.AudioMixer>(rock, "mixer").GetFloat("MelodyVol", out float melody);
            Assert.Equal(-80f, melody);
            Assert.Equal(0, animator.GetInteger("RockStage"));
            Assert.Null(GameObject.Find("Arrow 1"));
            Assert.Null(GameObject.Find("Up Arrow"));
            Host.Wait(1f);
            Assert.Equal(-2f, debris.localPosition.y, 3);
            Assert.NotNull(GameObject.Find("Up Arrow"));

            // One Up click followed by 2.5 idle seconds lets the rock sink back to RockStage 0.
            Host.Click("Up Arrow");
            Assert.Equal(1, animator.GetInteger("RockStage"));
            Host.Wait(2.5f);
            Assert.Equal(-2f, debris.localPosition.y, 3);
            Assert.Equal(0, animator.GetInteger("RockStage"));
            Host.Click("Up Arrow");
            Assert.Equal(1, animator.GetInteger("RockStage"));
            Host.Click("Up Arrow");
            Host.Click("Up Arrow");
            Assert.True(rock.Lifted);
            // A full lift left unclicked for 3.5 seconds times out and drops the rock, just as the
            // Down arrow does.
            Host.Wait(3.5f);
            Assert.False(rock.Lifted);
            Assert.Equal(-2f, debris.localPosition.y, 3);
            Assert.NotNull(GameObject.Find("Up Arrow"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// After the controller instance appears, a further second passes so the lift's start-up
        /// can finish before clicks are sent.
        /// </summary>
        private static RockMinigameController EnterRockLift()
        {
            NewGame();
            Assert.True(Host.Click("Boulder"));
            StepUntil(() => RockMinigameController.instance != null);
            Host.Wait(1f);
            return RockMinigameController.instance;
        }

        /// <summary>
        /// Stage index 0 is the intro, so callers begin before round 1's first note.
        /// </summary>
        private void EnterBeeDance()
        {
            NewGame();
            Assert.True(Host.Click("Bee Hive"));
            StepUntil(() => Game != null && Game.ActiveStageIndex == 0);
        }

        /// <summary>
        /// Picks the first active arrow pointing the given way and clicks it by its object name.
        /// </summary>
        private static void ClickArrow(RockMinigameController rock, Direction direction)
        {
            RockArrow arrow = Kit.Get<RockArrow[]>(rock, "ArrowObjects").First(a => a.gameObject.activeSelf && a.currentDirection == direction);
            Assert.True(Host.Click(arrow.name));
        }

        /// <summary>
        /// One frame's length is added to the stage time, with 1 ms slack for rounding, so stepping
        /// stops as soon as the next frame would reach stageTime. For example, with a 0.5 s target
        /// and 1/60 s frames, stepping stops once the stage time reaches about 0.482.
        /// </summary>
        private static void PressAt(double stageTime, KeyCode key)
        {
            StepUntil(() => Game.ActiveStageTime + Time.FrameLength >= stageTime - 0.001);
            Host.Key(key);
        }

        /// <summary>
        /// Unlike PressAt this adds no frame look-ahead. It steps until the stage time itself
        /// reaches the target, then hovers.
        /// </summary>
        private static void HoverAt(double stageTime, string target)
        {
            StepUntil(() => Game.ActiveStageTime >= stageTime - 0.001);
            Assert.True(Host.Hover(target));
        }

        /// <summary>
        /// The condition is checked before each step, so a condition already true takes no frame.
        /// The limit is seconds × 60 frames, 1800 by default.
        /// </summary>
        private static void StepUntil(Func<bool> condition, float seconds = 30f)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < seconds * 60f, "timed out");
                Engine.Step();
            }
        }

        private static int Counter(string name)
        {
            return GameData.Counter(name).GetValue();
        }

        private static RhythmMouseoverTarget Flower(int index)
        {
            return GameObject.Find("Flower " + index).GetComponent<RhythmMouseoverTarget>();
        }

        /// <summary>
        /// Unity's bool conversion on the sprite gives null both for no sprite and for a destroyed
        /// one.
        /// </summary>
        private static string ResultVfx(int flower)
        {
            Sprite sprite = Flower(flower).VFXSpriteRenderer.sprite;
            return sprite ? sprite.name : null;
        }

        private static string Result(int round)
        {
            return GameObject.Find("Round " + round + " Result").GetComponent<SpriteRenderer>().sprite.name;
        }

        private static Transform[] Bees()
        {
            return Game.GetComponentsInChildren<RhythmNoteVisual>(true).Select(v => v.transform).ToArray();
        }

        /// <summary>
        /// Rich-text tags such as &lt;b&gt; are stripped so the header can be matched as plain
        /// text.
        /// </summary>
        private static string HeaderText()
        {
            return System.Text.RegularExpressions.Regex.Replace(GameObject.Find("Header Line 1").GetComponent<Text>().text, "<[^>]+>", "");
        }

        private static string Field(string name)
        {
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        /// <summary>
        /// Input fields are found as the object named after the field plus " Field".
        /// </summary>
        private static InputField Input(string field)
        {
            return GameObject.Find(field + " Field").GetComponent<InputField>();
        }
    }
}
