// The minigame scenes (rhythm bee dance with its debug panel, rock lift), their entrances in the first scene, an overlay of what their sprites show, and the clip event that returns a bee to its pool.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AdventureCore;
using RockMinigame;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Scene name used both as this scene's identifier and as the target the hive entrance's
        /// Change Scene action loads.
        /// </summary>
        public const string BeeDance = "230 Bee Dance";
        public const string RockLift = "240 Rock Lift";

        /// <summary>
        /// Places the two entrances in the first scene's environment, at local-free world positions
        /// (3, 0) for the hive and (5, -1) for the boulder.
        /// </summary>
        static void BuildMinigameEntrances(Transform environment)
        {
            MinigameEntrance("Bee Hive", "Dance", BeeDance, environment, new Vector3(3f, 0f, 0f));
            MinigameEntrance("Boulder", "Lift", RockLift, environment, new Vector3(5f, -1f, 0f));
        }

        /// <summary>
        /// Builds one clickable entrance. The collider gives the hotspot something to hit. The
        /// single verb opens an outcome canvas with one node whose only action is a Change Scene to
        /// the given scene. Canvas and node names come from the object name and verb, so "Bee Hive"
        /// with "Dance" gives "Bee Hive Dance" and "Bee Hive Dance Node".
        /// </summary>
        static void MinigameEntrance(string name, string verb, string scene, Transform parent, Vector3 position)
        {
            GameObject go = Kit.Go(name, parent);
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>();
            Kit.Hotspot(go, true, Kit.Verb(verb, Kit.OutcomeCanvas(name + " " + verb, false,
                Kit.OutcomeNode(name + " " + verb + " Node", 0f, null, Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", scene)))));
        }

        /// <summary>
        /// Creates the shared skeleton of each minigame scene: a fresh root "Environment" with
        /// camera extents, and a scene manager built around it. Both scene builders call it first
        /// and then parent everything under the transform it returns.
        /// </summary>
        static Transform MinigameSceneManager()
        {
            GameObject environment = Kit.Go("Environment");
            CameraExtents extents = SceneExtents(environment.transform);
            AdventureCore.SceneManager manager = GameSceneManager(Kit.Go("Scene Manager"), environment, extents);
            // On arrival the HUD is hidden, not shown, and pausing is allowed at any time. Saving
            // is blocked while in a minigame.
            manager.HideHUDOnArrival = true;
            manager.ShowHUDOnArrival = false;
            manager.AllowPauseAnytime = true;
            manager.BlockSaving = true;
            return environment.transform;
        }

        /// <summary>
        /// Assembles the rhythm scene in dependency order. The glow prefab is made before the
        /// flowers that reference it. The score bar, result indicators and header exist before the
        /// minigame component is given them. The debug panel and overlay are added last, under the
        /// same canvas.
        /// </summary>
        static void BuildBeeDance()
        {
            Transform environment = MinigameSceneManager();
            GameObject game = Kit.Go("Bee Dance", environment);
            RhythmMinigame minigame = game.AddComponent<RhythmMinigame>();

            // The glow controller: the "Glow" trigger jumps from any state into a 0.3-length Glow
            // state, which returns to Idle once it reaches its exit time of 1, that is at its end.
            RuntimeAnimatorController glow = new RuntimeAnimatorController { name = "Flower Glow" };
            glow.AddParameter("Glow", AnimatorControllerParameterType.Trigger);
            AnimatorState glowIdle = glow.AddState("Idle");
            AnimatorState glowing = glow.AddState("Glow", 0.3f);
            glowing.behaviours.Add(ScriptableObject.CreateInstance<DisableRendererOnExitState>());
            glow.AddAnyStateTransition(glowing, new AnimatorCondition(AnimatorConditionMode.If, "Glow"));
            glowing.AddTransition(glowIdle, true, 1f);
            // The glow prefab object is created between BeginAssets and EndAssets. BuildBeePrefab
            // uses the same bracket for the bee.
            Engine.BeginAssets();
            GameObject glowPrefab = Kit.Go("Glow");
            glowPrefab.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Glow");
            glowPrefab.AddComponent<Animator>().runtimeAnimatorController = glow;
            Engine.EndAssets();

            // Indexed by flower number minus one, so flower 1 gets Alpha1 and flower 6 gets
            // Alpha6.
            KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6 };
            Sprite perfect = Kit.Sprite("Perfect"), good = Kit.Sprite("Good"), miss = Kit.Sprite("Miss");
            // Flower numbering is 1-based and is passed as TargetIndex. The x position is -7.5 +
            // 2.5 * i, which spaces the flowers 2.5 apart from x = -5 for flower 1 to x = 7.5 for
            // flower 6, all at y = -2.
            for (int i = 1; i <= 6; i++)
            {
                GameObject flower = Kit.Go("Flower " + i, game.transform);
                flower.transform.position = new Vector3(-7.5f + 2.5f * i, -2f, 0f);
                flower.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Flower");
                flower.AddComponent<BoxCollider2D>();
                GameObject starts = Kit.Go("Flower " + i + " Bee Starts", flower.transform);
                // The single bee start sits 4 units above its flower in local space, inside the
                // container handed to the target as StartingLocationsContainer.
                Kit.Go("Flower " + i + " Bee Start", starts.transform).transform.localPosition = new Vector3(0f, 4f, 0f);
                // The result object holds the renderer that receives the Perfect, Good or Miss
                // sprite. The overlay later reads that renderer's sprite name per flower.
                GameObject vfx = Kit.Go("Flower " + i + " Result", flower.transform);
                vfx.AddComponent<Animator>();
                Kit.Add<RhythmMouseoverTarget>(flower, "TargetIndex", i, "StartingLocationsContainer", starts.transform, "GlowPrefab", glowPrefab,
                    "PerfectVFXSprite", perfect, "GoodVFXSprite", good, "MissVFXSprite", miss, "VFXSpriteRenderer", vfx.AddComponent<SpriteRenderer>(), "KeyboardShortcut", keys[i - 1]);
            }

            GameObject scoreRoot = Kit.Go("Score", game.transform);
            GameObject scoreBar = Kit.Go("Score Bar", scoreRoot.transform);
            GameObject mask = Kit.Go("Score Bar Mask", scoreBar.transform);
            mask.AddComponent<SpriteRenderer>();
            SpriteRenderer scoreLabel = Kit.Go("Score Label", scoreRoot.transform).AddComponent<SpriteRenderer>();
            // The mask is a child of the bar and is passed as a transform. The overlay reports its
            // x scale while the bar object is active.
            RhythmScoreBar bar = Kit.Add<RhythmScoreBar>(scoreRoot, "ScoreLabel", scoreLabel, "ScoreBar", scoreBar, "MaskSprite", mask.transform);

            Sprite empty = Kit.Sprite("Result Empty"), success = Kit.Sprite("Result Success"), fail = Kit.Sprite("Result Fail");
            // There are only two indicators, one for each scored round. The intro stage at index 0
            // gets none, so results[0] belongs to stage 1 and results[1] to stage 2.
            RhythmResultIndicator[] results = new RhythmResultIndicator[2];
            for (int i = 0; i < results.Length; i++)
            {
                GameObject indicator = Kit.Go("Round " + (i + 1) + " Result", game.transform);
                indicator.AddComponent<SpriteRenderer>();
                results[i] = Kit.Add<RhythmResultIndicator>(indicator, "EmptySprite", empty, "SuccessSprite", success, "FailSprite", fail);
            }

            GameObject canvas = Kit.Ui("Bee Dance Canvas", environment);
            canvas.AddComponent<Canvas>();
            GameObject headerGo = Kit.Ui("Bee Dance Header", canvas.transform);
            Text[] lines = { UiText("Header Line 1", headerGo.transform), UiText("Header Line 2", headerGo.transform), UiText("Header Line 3", headerGo.transform) };
            UIHeader header = Kit.Add<UIHeader>(headerGo, "_lines", lines);

            // Both rounds increment the same pass and fail counters. The overlay looks these
            // counters up again by the same names, so a rename must be made in both places.
            CounterData passed = GameData.Counter("Bee Dance Rounds Passed");
            CounterData failed = GameData.Counter("Bee Dance Rounds Failed");
            // The pool holds six bee visuals, the same as the number of flowers. Stage 0 is the
            // intro, with music and a header only. Round 1 has PassingScore 4 and LoopCount 2.
            // Round 2 has PassingScore 9 and LoopCount 1. Both scored rounds use NoteSpeed 4.
            Kit.Set(minigame, "ScoreBar", bar, "NoteVisualPrefab", BuildBeePrefab(), "HeaderMessage", header, "NoteVisualPoolSize", 6,
                "OnGameEndSequence", new OutcomeSequence { Sequence = MinigameData.BeeDanceEnd },
                "Stages", new List<RhythmMinigame.RhythmStageData>
                {
                    new RhythmMinigame.RhythmStageData { MainMusicClip = MinigameData.IntroMusic, HeaderMessages = MinigameData.Header("Bee Dance", "Follow the bees") },
                    new RhythmMinigame.RhythmStageData { MainMusicClip = MinigameData.Round1Music, AlternateMusicClip = MinigameData.Round1Alternate,
                        StageNoteData = new RhythmNoteSheet { BeatChartSource = MinigameData.Chart("BeatChartRound1", MinigameData.Round1Chart) }, HeaderMessages = MinigameData.Header("Round 1"),
                        LoopCount = 2, LoopNoteData = true, NoteSpeed = 4f, PassingScore = 4, ResultIndicator = results[0], StageScoreCounter = GameData.Counter("Bee Dance Round 1 Score"),
                        OnPassIncrementCounters = new List<CounterData> { passed }, OnFailIncrementCounters = new List<CounterData> { failed },
                        StageEndSequence = new OutcomeSequence { Sequence = MinigameData.StageEnd } },
                    new RhythmMinigame.RhythmStageData { MainMusicClip = MinigameData.Round2Music, AlternateMusicClip = MinigameData.Round2Alternate,
                        StageNoteData = new RhythmNoteSheet { BeatChartSource = MinigameData.Chart("BeatChartRound2", MinigameData.Round2Chart) }, HeaderMessages = MinigameData.Header("Round 2"),
                        LoopCount = 1, LoopNoteData = true, NoteSpeed = 4f, PassingScore = 9, ResultIndicator = results[1], StageScoreCounter = GameData.Counter("Bee Dance Round 2 Score"),
                        OnPassIncrementCounters = new List<CounterData> { passed }, OnFailIncrementCounters = new List<CounterData> { failed },
                        StageEndSequence = new OutcomeSequence { Sequence = MinigameData.StageEnd } }
                });

            BuildRhythmDebugPanel(canvas.transform);
            // The overlay is parented under the same environment as the minigame. That is how its
            // root search finds the RhythmMinigame.
            Kit.Add<MinigameOverlay>(canvas, "Text", Kit.Text("Bee Dance Overlay", canvas.transform));
        }

        /// <summary>
        /// Builds the pooled note prefab. Its animator flies in a 0.5 Fly state. The "Hit" or
        /// "Miss" trigger, from any state, switches to a 0.25 state. At time 0.25, the end of that
        /// clip, the state fires the "ClearNote" animation event and then transitions back to Fly.
        /// </summary>
        static RhythmNoteVisual BuildBeePrefab()
        {
            RuntimeAnimatorController bee = new RuntimeAnimatorController { name = "Bee" };
            bee.AddParameter("Hit", AnimatorControllerParameterType.Trigger);
            bee.AddParameter("Miss", AnimatorControllerParameterType.Trigger);
            AnimatorState fly = bee.AddState("Fly", 0.5f, true);
            foreach (string end in new[] { "Hit", "Miss" })
            {
                AnimatorState state = bee.AddState(end, 0.25f);
                // The event's function name must match a method on a component of the bee object,
                // or Unity reports that the event has no receiver.
                state.clip.events = new[] { new AnimationEvent { time = 0.25f, functionName = "ClearNote" } };
                bee.AddAnyStateTransition(state, new AnimatorCondition(AnimatorConditionMode.If, end));
                state.AddTransition(fly, true, 1f);
            }
            Engine.BeginAssets();
            GameObject go = Kit.Go("Bee");
            go.AddComponent<Animator>().runtimeAnimatorController = bee;
            SpriteRenderer art = go.AddComponent<SpriteRenderer>();
            art.sprite = Kit.Sprite("Bee");
            RhythmNoteVisual visual = Kit.Add<RhythmNoteVisual>(go, "ArtSprite", art);
            Engine.EndAssets();
            return visual;
        }

        /// <summary>
        /// Wires the debug manager. Two child objects are passed to it: a score group with stage,
        /// current and passing score texts, and a panel holding the editable settings.
        /// </summary>
        static void BuildRhythmDebugPanel(Transform canvas)
        {
            GameObject debug = Kit.Ui("Bee Dance Debug", canvas);
            GameObject score = Kit.Ui("Debug Score", debug.transform, false);
            GameObject panel = Kit.Ui("Debug Panel", debug.transform);
            RhythmDebugManager manager = Kit.Add<RhythmDebugManager>(debug, "DebugScore", score, "CurrentStageNumText", UiText("Debug Stage Num", score.transform),
                "CurrentScoreText", UiText("Debug Current Score", score.transform), "PassingScoreText", UiText("Debug Passing Score", score.transform), "DebugPanel", panel,
                "StageNumber", UiText("Stage Number", panel.transform));
            // Each string is used twice: as the input's object name, and as the name of the
            // RhythmDebugManager field that receives it. A name without a matching field breaks
            // that wiring. There are ten inputs and, below, three toggles.
            foreach (string field in new[] { "NoteSpeed", "PerfectWindow", "GoodWindow", "MissWindow", "PerfectPoints", "GoodPoints", "MissPenalty", "PassingScore", "StageDuration", "LoopCount" })
            {
                InputField input = Kit.Ui(field + " Field", panel.transform).AddComponent<InputField>();
                input.gameObject.AddComponent<Image>();
                // The input displays and edits through this child Text, created under the input
                // itself.
                input.textComponent = UiText(field + " Field Text", input.transform);
                Kit.Set(manager, field, input);
            }
            foreach (string toggle in new[] { "EndingStageEarly", "DebugColorNotes", "LoopNotes" })
            {
                Kit.Set(manager, toggle, Kit.Ui(toggle + " Toggle", panel.transform).AddComponent<Toggle>());
            }
            // Each button calls the manager's handler directly. The label is the third argument,
            // so "Restart Game" is shown as "Restart".
            Kit.Button("Next Stage", panel.transform, "Next Stage", manager.OnNextStageClick);
            Kit.Button("Start Stage", panel.transform, "Start Stage", manager.OnStartStageClick);
            Kit.Button("Restart Game", panel.transform, "Restart", manager.OnRestartGameClick);
            Kit.Button("Win Game", panel.transform, "Win", manager.OnWinGameClick);
            Kit.Button("Lose Game", panel.transform, "Lose", manager.OnLoseGameClick);
            Kit.Button("Load Override Beat Charts", panel.transform, "Load Override Beat Charts", manager.OnLoadOverrideBeatChartsClick);
        }

        /// <summary>
        /// Builds the rock scene. The debris object carries the animator that the controller
        /// drives. The screen-space-camera canvas holds the arrow bounds and arrows. The controller
        /// ties them together with the mixer and the win sequences.
        /// </summary>
        static void BuildRockLift()
        {
            Transform environment = MinigameSceneManager();
            GameObject game = Kit.Go("Rock Minigame", environment);

            RuntimeAnimatorController rock = new RuntimeAnimatorController { name = "Rock" };
            rock.AddParameter("Lifted", AnimatorControllerParameterType.Bool);
            // The controller has only these two parameters and no states. The overlay reads
            // "RockStage" and "Lifted" by these exact names.
            rock.AddParameter("RockStage", AnimatorControllerParameterType.Int);
            GameObject debris = Kit.Go("Rock", game.transform);
            // The start position (0, -2) matches RockXStart 0 and RockYLiftStart -2 given to the
            // controller below. RockYLiftEnd 1 and RockXEnd 5 give the range the rock spans.
            debris.transform.localPosition = new Vector3(0f, -2f, 0f);
            debris.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Rock");
            Animator animator = debris.AddComponent<Animator>();
            animator.runtimeAnimatorController = rock;
            DebrisController debrisController = Kit.Add<DebrisController>(debris, "_animator", animator);

            GameObject canvasGo = Kit.Ui("Rock Arrow Canvas", environment);
            Canvas canvas = Kit.Add<Canvas>(canvasGo, "renderMode", RenderMode.ScreenSpaceCamera);
            // These two points, at (-600, 350) and (600, -350) in canvas space, are passed as the
            // arrows' placement bounds.
            GameObject upperLeft = Kit.Ui("Arrows Upper Left", canvasGo.transform);
            upperLeft.transform.localPosition = new Vector3(-600f, 350f, 0f);
            GameObject lowerRight = Kit.Ui("Arrows Lower Right", canvasGo.transform);
            lowerRight.transform.localPosition = new Vector3(600f, -350f, 0f);
            // There is one main up arrow at (0, -300) plus four extra arrows, five RockArrow
            // objects in all. The overlay lists all of them.
            RockArrow upArrow = RockArrowObject("Up Arrow", canvasGo.transform);
            upArrow.transform.localPosition = new Vector3(0f, -300f, 0f);
            RockArrow[] arrows = new RockArrow[4];
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i] = RockArrowObject("Arrow " + (i + 1), canvasGo.transform);
            }

            // The mixer is taken from the running GameManager's AudioSourceManager, so
            // GameManager.instance must exist when this scene is built. The overlay reads the same
            // mixer back from the controller.
            AudioMixer mixer = Kit.Get<AudioMixer>(GameManager.instance.AudioSourceManager, "mixer");
            Kit.Add<RockMinigameController>(game, "GameSettings", new RockMinigameController.RockGameData
                {
                    LiftNumClicks = 3, LiftRockFallTime = 2f, LiftClickTimeToHold = 1f, HoverNumClicks = 2, HoverRockFallTime = 3f, HoverClickTimeToHold = 1f, HoverArrowChangeTime = 2f
                },
                "NumRockStages", 3, "RockYLiftStart", -2f, "RockYLiftEnd", 1f, "RockXStart", 0f, "RockXEnd", 5f, "NumberMovesForXAxis", 2,
                "ArrowCanvas", canvas, "MainUpArrow", upArrow, "upperLeftArrowConstraints", upperLeft.transform, "lowerRightArrowContaints", lowerRight.transform,
                "minArrowDistance", 4f, "ArrowObjects", arrows, "DebrisObject", debrisController, "mixer", mixer,
                "UpArrow", Kit.Sprite("Up"), "UpArrowPressed", Kit.Sprite("Up Pressed"), "RightArrow", Kit.Sprite("Right"), "RightArrowPressed", Kit.Sprite("Right Pressed"),
                "LeftARrow", Kit.Sprite("Left"), "LeftArrowPressed", Kit.Sprite("Left Pressed"), "DownArrow", Kit.Sprite("Down"), "DownArrowPressed", Kit.Sprite("Down Pressed"),
                "OnRockMovedLeftWin", new OutcomeSequence { Sequence = MinigameData.RockLeftWin }, "OnRockMovedRightWin", new OutcomeSequence { Sequence = MinigameData.RockRightWin });
            // The overlay sits under the canvas's root, which holds no RhythmMinigame. Its
            // LateUpdate therefore takes the rock branch.
            Kit.Add<MinigameOverlay>(canvasGo, "Text", Kit.Text("Rock Overlay", canvasGo.transform));
        }

        /// <summary>
        /// The Image and the RockArrow share one object, and the arrow's _image field points at
        /// that Image.
        /// </summary>
        static RockArrow RockArrowObject(string name, Transform parent)
        {
            Image image = Kit.Image(name, parent);
            return Kit.Add<RockArrow>(image.gameObject, "_image", image);
        }

        static Text UiText(string name, Transform parent)
        {
            return Kit.Ui(name, parent).AddComponent<Text>();
        }
    }

    /// <summary>
    /// A per-frame readout that writes the running minigame's state into a text field. It chooses
    /// the bee or rock description by whether a RhythmMinigame exists under its root.
    /// </summary>
    public class MinigameOverlay : MonoBehaviour
    {
        public TMPro.TMP_Text Text;

        /// <summary>
        /// Runs in LateUpdate, so it reflects the state after this frame's Update calls.
        /// </summary>
        private void LateUpdate()
        {
            MusicManager music = GameManager.instance.MusicManager;
            // The music counts as heard only when the manager's current clip is assigned to one of
            // its active sources that is playing. Otherwise the readout shows "music none".
            AudioClip clip = Kit.Get<AudioClip>(music, "_currentClip");
            string heard = "music " + (clip != null && music.ActiveSources.Exists(s => s.clip == clip && s.isPlaying) ? clip.name : "none");
            RhythmMinigame game = transform.root.GetComponentInChildren<RhythmMinigame>();
            Text.text = game != null ? DescribeBeeDance(game, heard) : DescribeRock(RockMinigameController.instance);
        }

        /// <summary>
        /// Produces five lines: stage, time, music, score and bar; round results and counters; each
        /// flower's last result sprite; every bee's position to one decimal; and the active stage's
        /// chart as time&gt;target pairs.
        /// </summary>
        private static string DescribeBeeDance(RhythmMinigame game, string heard)
        {
            RhythmScoreBar bar = game.ScoreBar;
            // The chart part is built only when ActiveStageIndex lies within Stages, so an index
            // such as -1 yields an empty chart line. Times use "0.##", so a note at 1.5 on target
            // 3 reads "1.5>3".
            return string.Format(CultureInfo.InvariantCulture, "stage {0} time {1:0.00} | {2} | score {3} of {4} | bar {5}\nresults {6} | passed {7} failed {8} | finished {9}\nflowers {10}\nbees {11}\nchart {12}",
                game.ActiveStageIndex, game.ActiveStageTime, heard, game.CurrentScore, game.PassingScore, bar.ScoreBar.activeSelf ? "mask " + bar.MaskSprite.localScale.x.ToString("0.00", CultureInfo.InvariantCulture) : "hidden",
                string.Join(", ", game.GetComponentsInChildren<RhythmResultIndicator>().Select(r => r.name + " " + SpriteName(r.GetComponent<SpriteRenderer>()))),
                GameData.Counter("Bee Dance Rounds Passed").GetValue(), GameData.Counter("Bee Dance Rounds Failed").GetValue(), GameData.Counter("Bee Dance Finished").GetValue(),
                string.Join(", ", game.GetComponentsInChildren<RhythmMouseoverTarget>().Select(t => t.TargetIndex + " " + SpriteName(t.VFXSpriteRenderer))),
                string.Join(", ", game.GetComponentsInChildren<RhythmNoteVisual>().Select(b => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", b.transform.position.x, b.transform.position.y))),
                game.ActiveStageIndex >= 0 && game.ActiveStageIndex < game.Stages.Count ? string.Join(", ", game.Stages[game.ActiveStageIndex].StageNoteData.NoteEntries.Select(n => string.Format(CultureInfo.InvariantCulture, "{0:0.##}>{1}", n.NoteTime, n.NoteTargetIndex))) : "");
        }

        /// <summary>
        /// Reports the rock's local position, its animator's stage and lift flag, two mixer
        /// volumes, the left and right move counters, and every arrow's direction and position.
        /// </summary>
        private static string DescribeRock(RockMinigameController rock)
        {
            DebrisController debris = rock.DebrisObject;
            Animator animator = debris.GetComponent<Animator>();
            AudioMixer mixer = Kit.Get<AudioMixer>(rock, "mixer");
            // "MelodyVol" and "MasterVol" are read as exposed mixer parameters by name.
            mixer.GetFloat("MelodyVol", out float melody);
            mixer.GetFloat("MasterVol", out float master);
            // Arrows are gathered from the controller's root, which also parents the arrow canvas,
            // so all five arrows are listed.
            IEnumerable<RockArrow> arrows = rock.transform.root.GetComponentsInChildren<RockArrow>();
            return string.Format(CultureInfo.InvariantCulture, "rock ({0:0.0}, {1:0.0}) stage {2} {3} | MelodyVol {4:0.0} MasterVol {5:0.0} | moved left {6} right {7}\narrows {8}",
                debris.transform.localPosition.x, debris.transform.localPosition.y, animator.GetInteger("RockStage"), animator.GetBool("Lifted") ? "lifted" : "down", melody, master,
                GameData.Counter("Rock Moved Left").GetValue(), GameData.Counter("Rock Moved Right").GetValue(),
                string.Join(", ", arrows.Select(a => string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2:0.0}, {3:0.0})", a.name, a.currentDirection, a.GetPosition().x, a.GetPosition().y))));
        }

        /// <summary>
        /// Returns "-" for a renderer with no sprite, so an empty flower or indicator slot still
        /// occupies a place in the joined lists.
        /// </summary>
        private static string SpriteName(SpriteRenderer renderer)
        {
            return renderer.sprite != null ? renderer.sprite.name : "-";
        }
    }
}
