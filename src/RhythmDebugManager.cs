/*
 * Provides an in-game tuning panel for the rhythm minigame's scored stages, meaning stages that
 * have a StageScoreCounter. It copies one stage's settings into UI fields and writes edits back
 * into the shared RhythmMinigame.instance.Stages list. It also saves every scored stage as one
 * JSON line in an override folder, which Start reads back so saved tuning replaces the inspector
 * values before the panel is first filled. _stageEditIndex ties together the refresh, save and
 * start-stage actions. Other buttons force a win or loss, restart the game, or replace beat charts
 * with MIDI or CSV files from the same folder before restarting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AudioSynthesis.Midi;
using AudioSynthesis.Midi.Event;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every handler reaches the minigame through RhythmMinigame.instance, which its Awake assigns;
/// Unity runs every Awake before any Start, so it is set when LoadStageData first runs.
/// </summary>
public class RhythmDebugManager : MonoBehaviour
{
    [Header("Debug Score")]
    public GameObject DebugScore;
    public Text CurrentStageNumText;
    public Text CurrentScoreText;
    public Text PassingScoreText;

    [Header("Debug Panel")]
    public GameObject DebugPanel;

    public InputField NoteSpeed;
    public InputField PerfectWindow;
    public InputField GoodWindow;
    public InputField MissWindow;
    public InputField PerfectPoints;
    public InputField GoodPoints;
    public InputField MissPenalty;
    public InputField PassingScore;
    public Toggle EndingStageEarly;
    public InputField StageDuration;
    public InputField LoopCount;
    public Toggle DebugColorNotes;
    public Toggle LoopNotes;
    public Text StageNumber;

    /// <summary>
    /// Folder name appended to the base path computed in _overrideDataPath; the stage data file and
    /// all beat chart files are read from or written to it.
    /// </summary>
    public string OverrideFolder = "BeeDanceOverride";
    /// <summary>
    /// Number of numbered beat chart files LoadBeatChartOverrides looks for, counting from 1; with
    /// 3 it tries BeatChartRound1, BeatChartRound2 and BeatChartRound3.
    /// </summary>
    public int NumRounds = 3;

    /// <summary>
    /// MIDI note numbers that LoadBeatChartOverrides maps, in this order, to marker IDs 1 to 6; any
    /// other note-on gets marker -1 and a warning.
    /// </summary>
    private const int cMidiNoteTargetOne = 60;
    private const int cMidiNoteTargetTwo = 62;
    private const int cMidiNoteTargetThree = 64;
    private const int cMidiNoteTargetFour = 65;
    private const int cMidiNoteTargetFive = 67;
    private const int cMidiNoteTargetSix = 69;

    /// <summary>
    /// In a built player the base is Application.dataPath, stepped up two levels on macOS players
    /// and one level on Windows players; other players use dataPath as is. Inside the editor a
    /// fixed absolute folder is returned instead.
    /// </summary>
    private string _overrideDataPath
    {
        get
        {
            if (Application.isEditor == false)
            {
                string dataPath = Application.dataPath;
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    dataPath += "/../../";
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    dataPath += "/../";
                }

                return Path.Combine(dataPath, OverrideFolder);
            }

            return "C:/dev/temp/BeeDanceOverride/";
        }
    }

    /// <summary>
    /// Index into Stages of the stage shown in the panel; -1 means none is chosen yet, and
    /// RefreshDebugPanel replaces -1 with the first scored stage.
    /// </summary>
    private int _stageEditIndex = -1;

    private string _stageDataFileName = "StageData.txt";
    /// <summary>
    /// Prefix for per-round chart files; the round number and then ".mid" or ".csv" are appended.
    /// </summary>
    private string _beatChartTemplate = "BeatChartRound";
    
    // Start is called before the first frame update
    void Start()
    {
        // Loading before refreshing makes the panel show saved override values rather than the
        // inspector defaults.
        LoadStageData();
        RefreshDebugPanel();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnNextStageClick()
    {
        // The current field values are written into the stage being left before the index moves,
        // so switching stages keeps the edits.
        SaveStageData();

        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;

        bool successFound = false;
        // Searches forward from the stage after the current one for the next stage with a score
        // counter; unscored stages are skipped.
        for (int i = _stageEditIndex + 1; i < stages.Count; i++)
        {
            if (stages[i].StageScoreCounter != null)
            {
                _stageEditIndex = i;
                successFound = true;
                break;
            }
        }

        // Past the last scored stage the index becomes -1, which RefreshDebugPanel turns into the
        // first scored stage, so the button cycles. Example: scored stages at 1 and 3 while
        // editing 3 gives no match, then -1, and the refresh selects 1.
        if (successFound == false)
        {
            _stageEditIndex = -1;
        }

        RefreshDebugPanel();
    }

    public void OnStartStageClick()
    {
        // Closing the panel saves the fields and restores Time.timeScale to 1 before the game
        // restarts at the edited stage.
        ToggleDebugPanel();
        RhythmMinigame.instance.RestartGame(_stageEditIndex);
    }

    public void OnRestartGameClick()
    {
        ToggleDebugPanel();
        // With no argument RestartGame starts from stage index 0.
        RhythmMinigame.instance.RestartGame();
    }

    public void OnWinGameClick()
    {
        ToggleDebugPanel();

        // Forces a win without playing the stages: every stage's pass counters are incremented
        // once, all fail counters are zeroed, and the game is ended.
        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i].OnPassIncrementCounters != null)
            {
                foreach (AdventureCore.CounterData counter in stages[i].OnPassIncrementCounters)
                {
                    counter.Increment();
                }
            }

            if (stages[i].OnFailIncrementCounters != null)
            {
                foreach (AdventureCore.CounterData counter in stages[i].OnFailIncrementCounters)
                {
                    counter.Set(0);
                }
            }
        }

        RhythmMinigame.instance.EndGame();
    }

    public void OnLoseGameClick()
    {
        ToggleDebugPanel();

        // Mirror of OnWinGameClick: pass counters are zeroed and every fail counter is incremented
        // once per stage before the game ends.
        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i].OnPassIncrementCounters != null)
            {
                foreach (AdventureCore.CounterData counter in stages[i].OnPassIncrementCounters)
                {
                    counter.Set(0);
                }
            }

            if (stages[i].OnFailIncrementCounters != null)
            {
                foreach (AdventureCore.CounterData counter in stages[i].OnFailIncrementCounters)
                {
                    counter.Increment();
                }
            }
        }

        RhythmMinigame.instance.EndGame();
    }

    public void OnLoadOverrideBeatChartsClick()
    {
        // Charts are replaced before the restart so that StartGame's LoadBeatChart call on each
        // stage sees them.
        LoadBeatChartOverrides();

        ToggleDebugPanel();
        RhythmMinigame.instance.RestartGame();
    }

    private void ToggleDebugScore()
    {
        if (DebugScore.activeInHierarchy == true)
        {
            DebugScore.SetActive(false);
        }
        else
        {
            DebugScore.SetActive(true);
        }
    }

    private void ToggleDebugPanel()
    {
        // Closing saves the fields first, then hides the panel and resumes time. Opening sets the
        // time scale to 0, which RhythmMinigame.Update detects to pause the music and stop
        // advancing.
        if (DebugPanel.activeInHierarchy == true)
        {
            SaveStageData();
            DebugPanel.SetActive(false);
            Time.timeScale = 1.0f;
        }
        else
        {
            DebugPanel.SetActive(true);
            Time.timeScale = 0.0f;

            RefreshDebugPanel();
        }
    }

    private void SaveStageData()
    {
        // The note color toggle is stored once on the minigame, not per stage.
        RhythmMinigame.instance.DebugColorNoteVisuals = DebugColorNotes.isOn;

        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;

        // Only the stage at _stageEditIndex is updated. A numeric field that fails to parse keeps
        // that stage's current value, so an empty or malformed field changes nothing; for example
        // NoteSpeed text "abc" leaves 1.0 in place. Parsing uses the current culture, the same
        // culture RefreshDebugPanel formats with.
        RhythmMinigame.RhythmStageData stageData = stages[_stageEditIndex];
        stageData.NoteSpeed = float.TryParse(NoteSpeed.text, out float noteSpeed) ? noteSpeed : stageData.NoteSpeed;
        stageData.NotePerfectWindow = float.TryParse(PerfectWindow.text, out float perfectWindow) ? perfectWindow : stageData.NotePerfectWindow;
        stageData.NoteGoodWindow = float.TryParse(GoodWindow.text, out float goodWindow) ? goodWindow : stageData.NoteGoodWindow;
        stageData.NoteMissWindow = float.TryParse(MissWindow.text, out float missWindow) ? missWindow : stageData.NoteMissWindow;
        stageData.NotePerfectScore = int.TryParse(PerfectPoints.text, out int perfectPoints) ? perfectPoints : stageData.NotePerfectScore;
        stageData.NoteGoodScore = int.TryParse(GoodPoints.text, out int goodPoints) ? goodPoints : stageData.NoteGoodScore;
        stageData.NoteMissPenalty = int.TryParse(MissPenalty.text, out int missPenalty) ? missPenalty : stageData.NoteMissPenalty;
        stageData.PassingScore = int.TryParse(PassingScore.text, out int passingScore) ? passingScore : stageData.PassingScore;
        stageData.EndStageEarly = EndingStageEarly.isOn;
        stageData.StageDuration = float.TryParse(StageDuration.text, out float stageDuration) ? stageDuration : stageData.StageDuration;
        stageData.LoopCount = int.TryParse(LoopCount.text, out int loopCount) ? loopCount : stageData.LoopCount;
        stageData.LoopNoteData = LoopNotes.isOn;

        // CreateDirectory does nothing when the folder already exists, so it is safe to call on
        // every save.
        Directory.CreateDirectory(_overrideDataPath);

        // The file is overwritten on each save. It gets one JSON line per scored stage in Stages
        // order with unscored stages omitted, and LoadStageData relies on that order.
        using (StreamWriter writer = new StreamWriter(Path.Combine(_overrideDataPath, _stageDataFileName), false))
        {
            for (int i = 0; i < stages.Count; i++)
            {
                if (stages[i].StageScoreCounter != null)
                {
                    // JsonUtility serializes the whole stage object, but LoadStageData reads back
                    // only the tuning fields.
                    string line = JsonUtility.ToJson(stages[i]);
                    writer.WriteLine(line);
                }
            }
        }
    }

    private void LoadStageData()
    {
        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;

        string datapath = Path.Combine(_overrideDataPath, _stageDataFileName);
        // Without a saved file the inspector values stay unchanged.
        if (File.Exists(datapath) == true)
        {
            using (StreamReader reader = new StreamReader(datapath))
            {
                // One line is consumed per scored stage in list order, matching SaveStageData's
                // write order, so adding, removing or reordering scored stages changes which saved
                // line each stage receives.
                for (int i = 0; i < stages.Count; i++)
                {
                    if (stages[i].StageScoreCounter != null)
                    {
                        string line = reader.ReadLine();

                        RhythmMinigame.RhythmStageData stageData = JsonUtility.FromJson<RhythmMinigame.RhythmStageData>(line);
                        // Only the tuning values are copied; the clips, sequences, note sheet and
                        // counters in the deserialized object are ignored, so the live stage keeps
                        // its own references.
                        stages[i].NoteSpeed = stageData.NoteSpeed;
                        stages[i].NotePerfectWindow = stageData.NotePerfectWindow;
                        stages[i].NoteGoodWindow = stageData.NoteGoodWindow;
                        stages[i].NoteMissWindow = stageData.NoteMissWindow;
                        stages[i].NotePerfectScore = stageData.NotePerfectScore;
                        stages[i].NoteGoodScore = stageData.NoteGoodScore;
                        stages[i].NoteMissPenalty = stageData.NoteMissPenalty;
                        stages[i].PassingScore = stageData.PassingScore;
                        stages[i].EndStageEarly = stageData.EndStageEarly;
                        stages[i].StageDuration = stageData.StageDuration;
                        stages[i].LoopCount = stageData.LoopCount;
                        stages[i].LoopNoteData = stageData.LoopNoteData;
                    }
                }
            }
        }
    }

    private void LoadBeatChartOverrides()
    {
        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;

        // Marks where the search for the next scored stage resumes, so round i goes to the i-th
        // scored stage. Example: with scored stages at 0, 2 and 3, round 1 goes to stage 0, round
        // 2 to stage 2 and round 3 to stage 3.
        int startIndex = 0;
        for (int i = 0; i < NumRounds; i++)
        {
            // Collects the chart as "time,marker" lines; it stays empty when neither file for this
            // round exists.
            string line = "";

            // A .mid file takes priority; the .csv with the same round number is read only when no
            // .mid file exists.
            string datapath = Path.Combine(_overrideDataPath, _beatChartTemplate + (i + 1) + ".mid");
            if (File.Exists(datapath) == true)
            {
                MidiFile mf = new MidiFile(datapath);
                if (mf == null) { continue; }
                // Tracks are combined so that only track 0 needs to be scanned below for tempo and
                // note events.
                mf.CombineTracks();
                if (mf.Tracks == null || mf.Tracks[0].MidiEvents == null) { continue; }

                MidiEvent[] events = mf.Tracks[0].MidiEvents;

                // 120 BPM is the MIDI default tempo, used until a tempo event is seen.
                double bpmVal = 120;
                for (int j = 0; j < events.Length; j++)
                {
                    // A Set Tempo meta event (status 0xFF, type 0x51) holds microseconds per
                    // quarter note; 60,000,000 divided by it gives BPM, rounded to two decimals.
                    // Example: 500000 gives 120. Each note's time uses the latest tempo applied to
                    // its full tick count from the start.
                    if (events[j].Command == 0xFF && events[j].Data1 == 0x51)
                    {
                        var metaEvent = (MetaNumberEvent)events[j];
                        bpmVal = System.Math.Round((60000000.0 / metaEvent.Value), 2);
                    }

                    // Only note-on events with nonzero velocity count; in MIDI, a note-on with
                    // velocity 0 acts as a note-off.
                    if (events[j].Command == 0x90 && events[j].Data2 > 0)
                    {
                        // Seconds = ticks × 60 / (BPM × ticks per quarter note). Example: 960
                        // ticks at 120 BPM with Division 480 gives 960 × 60 / 57600 = 1.0 s.
                        float beatTime = (float)(events[j].AbsoluteTicks * (60.0 / (bpmVal * mf.Division)));

                        int markerID = -1;
                        switch (events[j].Data1)
                        {
                            case cMidiNoteTargetOne:    { markerID = 1; break; }
                            case cMidiNoteTargetTwo:    { markerID = 2; break; }
                            case cMidiNoteTargetThree:  { markerID = 3; break; }
                            case cMidiNoteTargetFour:   { markerID = 4; break; }
                            case cMidiNoteTargetFive:   { markerID = 5; break; }
                            case cMidiNoteTargetSix:    { markerID = 6; break; }
                            default: { Debug.LogWarning("Unknown note found in MIDI file: " + events[j].Data1); break; }
                        }

                        // Formatting with the invariant culture keeps the decimal point a period
                        // whatever the system locale.
                        line += beatTime.ToString(CultureInfo.InvariantCulture) + "," + markerID + "\n";
                    }
                }
            }
            else
            {
                datapath = Path.Combine(_overrideDataPath, _beatChartTemplate + (i + 1) + ".csv");
                if (File.Exists(datapath) == true)
                {
                    using (StreamReader reader = new StreamReader(datapath))
                    {
                        line = reader.ReadToEnd();
                    }
                }
            }

            // Only the next scored stage at or after startIndex receives this round's chart.
            // startIndex advances even when the round produced no text, so a missing file leaves
            // that stage's chart alone and later rounds do not shift onto it.
            for (int j = startIndex; j < stages.Count; j++)
            {
                if (stages[j].StageScoreCounter != null)
                {
                    startIndex = j + 1;

                    if (string.IsNullOrEmpty(line) == true) { break; }
                    stages[j].StageNoteData.SetOverrideChartData(line);
                    break;
                }
            }
        }
    }

    private void RefreshDebugPanel()
    {
        // Counts scored stages up to and including the edited one to get its 1-based display
        // number, and first replaces an index of -1 with the first scored stage. Example: with
        // scored stages at 1 and 3 and index 3, stageNum becomes 2.
        List<RhythmMinigame.RhythmStageData> stages = RhythmMinigame.instance.Stages;

        int stageNum = 0;
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i].StageScoreCounter != null)
            {
                stageNum++;

                if (_stageEditIndex == -1)
                {
                    _stageEditIndex = i;
                }

                if (_stageEditIndex == i) { break; }
            }
        }

        DebugColorNotes.isOn = RhythmMinigame.instance.DebugColorNoteVisuals;

        StageNumber.text = stageNum.ToString();

        // Values are formatted with the current culture, which is what SaveStageData parses, so
        // unedited fields round-trip.
        RhythmMinigame.RhythmStageData stageData = stages[_stageEditIndex];
        NoteSpeed.text = stageData.NoteSpeed.ToString();
        PerfectWindow.text = stageData.NotePerfectWindow.ToString();
        GoodWindow.text = stageData.NoteGoodWindow.ToString();
        MissWindow.text = stageData.NoteMissWindow.ToString();
        PerfectPoints.text = stageData.NotePerfectScore.ToString();
        GoodPoints.text = stageData.NoteGoodScore.ToString();
        MissPenalty.text = stageData.NoteMissPenalty.ToString();
        PassingScore.text = stageData.PassingScore.ToString();
        EndingStageEarly.isOn = stageData.EndStageEarly;
        StageDuration.text = stageData.StageDuration.ToString();
        LoopCount.text = stageData.LoopCount.ToString();
        LoopNotes.isOn = stageData.LoopNoteData;
    }
}
