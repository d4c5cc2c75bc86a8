/*
 * Runs a rhythm minigame as a sequence of stages timed against the audio DSP clock. StartGame
 * fills a pool of note visuals, loads each stage's chart and calls PrepStage, which schedules the
 * next stage's music a short preload time ahead; Update then calls AdvanceStage when DSP time
 * reaches that scheduled point. During a stage, Update tracks elapsed stage time, pauses and
 * resumes music with Time.timeScale, and either loops the stage or prepares the next one as its
 * time cap nears. RecordNoteHit applies each note result to the stage's score counter and swaps
 * between the main and alternate music. AdvanceStage applies pass or fail counters when a stage
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdventureCore;
using UnityEngine.UI;

public class RhythmMinigame : MonoBehaviour
{

    /// <summary>
    /// Per-stage settings edited in the inspector; RhythmDebugManager treats stages whose
    /// StageScoreCounter is unset as unscored and skips them.
    /// </summary>
    [System.Serializable]
    public class RhythmStageData
    {
        public AudioClip MainMusicClip;
        public AudioClip AlternateMusicClip;

        public OutcomeSequence StageStartSequence;
        public OutcomeSequence StageEndSequence;

        public RhythmNoteSheet StageNoteData;
        public List<HeaderMessage> HeaderMessages;

        public int LoopCount; // 0 for loop until timer expires
        public bool LoopNoteData; // Set to false if chart is designed to last for full music clip length
        public float StageDuration; // Only set if LoopCount = 0

        public float NoteSpeed = 1.0f;
        public float NotePerfectWindow = 0.1f;
        public float NoteGoodWindow = 0.2f;
        public float NoteMissWindow = 0.3f;

        /// <summary>
        /// RecordNoteHit applies these to the score counter one unit at a time; the miss penalty is
        /// meant to be negative so that it decrements.
        /// </summary>
        public int NotePerfectScore = 3;
        public int NoteGoodScore = 2;
        public int NoteMissPenalty = -1;

        /// <summary>
        /// A value of 0 or less turns off pass and fail evaluation in AdvanceStage and hides the
        /// score bar in StartStage.
        /// </summary>
        public int PassingScore = 0;

        /// <summary>
        /// When set, a stage with a loop count stops looping once its score reaches PassingScore.
        /// </summary>
        public bool EndStageEarly = false;

        public RhythmResultIndicator ResultIndicator;

        public CounterData StageScoreCounter;

        public List<CounterData> OnPassIncrementCounters;
        public List<CounterData> OnFailIncrementCounters;
    }

    public enum NoteResults
    {
        None,
        Miss,
        Good,
        Perfect
    }

    [HideInInspector]
    public static RhythmMinigame instance;

    public RhythmScoreBar ScoreBar;
    public RhythmNoteVisual NoteVisualPrefab;

    public OutcomeSequence OnGameEndSequence;

    public UIHeader HeaderMessage;

    public List<RhythmStageData> Stages = new List<RhythmStageData>();

    public int NoteVisualPoolSize = 10;

    /// <summary>
    /// Also used as the time between PrepStage and the start of the next stage.
    /// </summary>
    public float MusicPreloadScheduleTime = 0.25f; // Trigger music schedule relative to game timer, ex: start music 1 second before game ends

    private bool _gameRunning;
    /// <summary>
    /// Set by Start and RestartGame so that StartGame runs on the next Update instead of
    /// immediately.
    /// </summary>
    private bool _startGame = false;
    /// <summary>
    /// StartGame sets the active index to one below this value, so the first AdvanceStage lands on
    /// this stage.
    /// </summary>
    private int _startingStageIndex;

    /// <summary>
    /// Stays -1 before the first stage starts; Update does no stage work while it is -1.
    /// </summary>
    private int _activeStageIndex = -1;
    private RhythmStageData _activeStageData;
    /// <summary>
    /// Number of passes through the current stage, incremented as each pass nears its time cap.
    /// </summary>
    private int _activeStageLoopCount;

    /// <summary>
    /// AudioSettings.dspTime advances in audio-buffer steps, so on frames where it is unchanged the
    /// timers are extrapolated with deltaTime.
    /// </summary>
    private double _lastAudioDSPTime;
    /// <summary>
    /// DSP time at which the current stage or loop pass began; it is shifted forward by the length
    /// of each pause.
    /// </summary>
    private double _dspStartTime;

    private double _activeStageTimer;

    private double _currDSPTime;

    /// <summary>
    /// DSP time at which the prepared next stage begins; values of 0 or less mean nothing is
    /// pending, and -1 is used after it fires.
    /// </summary>
    private double _prepStageStartTime = -1;

    /// <summary>
    /// Set once the loop decision for this pass is made; it blocks a second decision until the pass
    /// boundary is reached.
    /// </summary>
    private bool _loopStageAgain;

    private bool _musicPaused;

    /// <summary>
    /// True while the alternate clip is playing in place of the main clip.
    /// </summary>
    private bool _failMusicActive;

    /// <summary>
    /// Indexed by each target's TargetIndex; unregistered slots hold null.
    /// </summary>
    private List<RhythmMouseoverTarget> _mouseTargets = new List<RhythmMouseoverTarget>();

    private Stack<RhythmNoteVisual> _freeNoteVisuals = new Stack<RhythmNoteVisual>();

    private bool _debugColorNoteVisuals;

    public float NoteSpeed
    {
        get => _activeStageData.NoteSpeed;
        set => _activeStageData.NoteSpeed = value;
    }

    public float PerfectWindow
    {
        get => _activeStageData.NotePerfectWindow;
        set => _activeStageData.NotePerfectWindow = value;
    }

    public float GoodWindow
    {
        get => _activeStageData.NoteGoodWindow;
        set => _activeStageData.NoteGoodWindow = value;
    }

    public float MissWindow
    {
        get => _activeStageData.NoteMissWindow;
        set => _activeStageData.NoteMissWindow = value;
    }

    public int ActiveStageIndex
    {
        get => _activeStageIndex;
    }

    public int CurrentScore
    {
        get
        {
            if (_activeStageData != null && _activeStageData.StageScoreCounter != null)
            {
                return _activeStageData.StageScoreCounter.GetValue();
            }
            return 0;
        }
    }

    public int PassingScore
    {
        get
        {
            if (_activeStageData != null)
            {
                return _activeStageData.PassingScore;
            }

            return 0;
        }
    }

    /// <summary>
    /// Clamps the stage timer to 0 when it is negative.
    /// </summary>
    public double ActiveStageTime
    {
        get
        {
            if (_activeStageTimer < 0.0)
            {
                return 0.0;
            }
            return _activeStageTimer;
        }
    }

    public bool DebugColorNoteVisuals
    {
        get => _debugColorNoteVisuals;
        set => _debugColorNoteVisuals = value;
    }

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Music left over from before the minigame is stopped.
        _startGame = true;

        GameManager.instance.MusicManager.StopMusic(true);
    }

    // Update is called once per frame
    void Update()
    {
        // The frame that runs StartGame does nothing else.
        if (_startGame == true)
        {
            StartGame();
            _startGame = false;
            return;
        }

        // The header is hidden while the pause menu is open and shown again afterwards.
        if (GameManager.instance.Hud.IsPauseMenuActive() == true)
        {
            if (HeaderMessage.isActiveAndEnabled == true)
            {
                HeaderMessage.gameObject.SetActive(false);
            }
        }
        else
        {
            if (HeaderMessage.isActiveAndEnabled == false)
            {
                HeaderMessage.gameObject.SetActive(true);
            }
        }

        if (_gameRunning == true)
        {
            // Pause logic until game resumes
            if (Time.timeScale == 0.0f)
            {
                // Music is paused once, and Update returns early on every frame while time stays
                // frozen.
                if (_musicPaused == false)
                {
                    GameManager.instance.MusicManager.PauseMusic();
                    _musicPaused = true;
                }
                return;
            }
            else if (Time.timeScale == 1.0f && _musicPaused == true)
            {
                // The paused duration is added to the stage start and to any pending stage start,
                // so stage time excludes the pause. Example: a 5 s pause at stage time 10 shifts
                // the start by 5, and the timer resumes at 10.
                double pausedTime = GameManager.instance.MusicManager.UnpauseMusic();
                _dspStartTime += pausedTime;
                if (_prepStageStartTime > 0.0)
                {
                    _prepStageStartTime += pausedTime;
                }
                _musicPaused = false;
            }

            // Handle calculating game time vs music
            if (AudioSettings.dspTime != _lastAudioDSPTime)
            {
                _lastAudioDSPTime = AudioSettings.dspTime;
                _activeStageTimer = AudioSettings.dspTime - _dspStartTime;
                _currDSPTime = AudioSettings.dspTime;
            }
            else
            {
                _activeStageTimer += Time.deltaTime;
                _currDSPTime += Time.deltaTime;
            }

            // At the scheduled time the new stage starts counting from the current DSP time,
            // aligned with music scheduled MusicPreloadScheduleTime after PrepStage.
            if (_prepStageStartTime > 0.0 && _currDSPTime >= _prepStageStartTime)
            {
                _dspStartTime = _currDSPTime;
                AdvanceStage();
                _prepStageStartTime = -1;
            }

            if (_activeStageIndex == -1 || _activeStageData == null) { return; }

            // The cap is StageDuration when positive, otherwise the main clip length. With a loop
            // count and non-looping notes the stage timer is never reset, so stageTimer measures
            // from the start of the current pass. Example: a 30 s clip after one counted pass with
            // the timer at 45 gives 15.
            float timeCap = _activeStageData.StageDuration;
            double stageTimer = _activeStageTimer;
            if (timeCap <= 0.0f)
            {
                timeCap = _activeStageData.MainMusicClip.length;

                if (_activeStageData.LoopCount > 0 && _activeStageData.LoopNoteData == false)
                {
                    stageTimer = _activeStageTimer - _activeStageLoopCount * _activeStageData.MainMusicClip.length;
                }
            }

            // The decision is made MusicPreloadScheduleTime before the cap so that the next
            // stage's music can be scheduled in time. Example: a cap of 30 with 0.25 preload
            // decides at 29.75.
            if (timeCap - MusicPreloadScheduleTime <= stageTimer)
            {
                if (_prepStageStartTime <= 0.0 && _loopStageAgain == false)
                {
                    _activeStageLoopCount++;

                    bool completionCond = false;
                    // With EndStageEarly, reaching the passing score ends looping for this stage.
                    if (_activeStageData.EndStageEarly == true && _activeStageData.PassingScore <= _activeStageData.StageScoreCounter.GetValue())
                    {
                        completionCond = true;
                    }

                    // The stage loops while fewer passes are counted than LoopCount. Example: with
                    // LoopCount 3, passes 1 and 2 loop and pass 3 prepares the next stage;
                    // LoopCount 0 prepares the next stage after the first pass.
                    if (_activeStageData.LoopCount > _activeStageLoopCount && completionCond == false)
                    {
                        _loopStageAgain = true;
                    }
                    else
                    {
                        PrepStage();
                    }
                }
            }

            // At the actual cap with LoopNoteData, targets are told the time wrapped, the chart is
            // queued again and the timer restarts from the current DSP time. Without LoopNoteData
            // only the flag is cleared and the timer keeps counting.
            if (_loopStageAgain == true && timeCap <= _activeStageTimer)
            {
                if (_activeStageData.LoopNoteData == true)
                {
                    NotifyActiveNotesOfLoop();
                    QueueNoteData(_activeStageData);
                    _activeStageTimer = 0.0;
                    _dspStartTime = _currDSPTime;
                }

                _loopStageAgain = false;
            }
        }
    }

    public void StartGame()
    {
        ResetGameState();

        _gameRunning = true;
        // AdvanceStage increments this index before use, so it starts one below the starting
        // stage.
        _activeStageIndex = _startingStageIndex - 1;
        _activeStageData = null;

        _freeNoteVisuals.Clear();

        // The pool is refilled with NoteVisualPoolSize fresh inactive instances parented to this
        // object.
        for (int i = 0; i < NoteVisualPoolSize; i++)
        {
            RhythmNoteVisual nv = Instantiate(NoteVisualPrefab);
            nv.gameObject.transform.SetParent(this.transform);
            nv.gameObject.SetActive(false);
            _freeNoteVisuals.Push(nv);
        }

        // Warns when consecutive note entries share a time; stageNum counts all stages from 1.
        int stageNum = 1;
        foreach (RhythmStageData stageData in Stages)
        {
            stageData.StageNoteData.LoadBeatChart();

            float prevTime = -1;
            for (int i = 0; i < stageData.StageNoteData.NoteEntries.Count; i++)
            {
                if (stageData.StageNoteData.NoteEntries[i].NoteTime == prevTime)
                {
                    Debug.LogWarning("Duplicate note found at  " + i + "  stageNum  " + stageNum);
                }
                prevTime = stageData.StageNoteData.NoteEntries[i].NoteTime;
            }
            stageNum++;
        }

        // Schedules music for the starting stage; Update calls AdvanceStage once the preload time
        // passes.
        PrepStage();
    }

    public void EndGame()
    {
        if (OnGameEndSequence != null)
        {
            OnGameEndSequence.RunSequence();
        }

        GameManager.instance.MusicManager.StopMusic(true);

        _gameRunning = false;
    }

    public void RestartGame(int stageToStart = 0)
    {
        _startingStageIndex = stageToStart;

        // Clears the flags, resets the counters, and unpauses then stops the music; StartGame
        // itself waits for the next Update.
        _musicPaused = false;
        _gameRunning = false;
        _failMusicActive = false;

        ResetGameState();

        GameManager.instance.MusicManager.UnpauseMusic();
        GameManager.instance.MusicManager.StopMusic(true);

        _startGame = true;
    }

    public void RegisterMouseTarget(RhythmMouseoverTarget target)
    {
        if (target.TargetIndex == -1)
        {
            Debug.LogWarning("Invalid target index found, aborting register!");
            return;
        }

        // The list is padded with nulls until the index fits, and a later target with the same
        // index replaces the earlier one. Example: index 3 on an empty list creates four slots,
        // with 0 to 2 left null.
        while (target.TargetIndex >= _mouseTargets.Count)
        {
            _mouseTargets.Add(null);
        }

        _mouseTargets[target.TargetIndex] = target;
    }

    public RhythmNoteVisual GetNoteVisual()
    {
        // When the pool is empty a new instance is created; returned visuals are pushed back, so
        // the pool can grow beyond NoteVisualPoolSize.
        if (_freeNoteVisuals.Count > 0)
        {
            return _freeNoteVisuals.Pop();
        }
        else
        {
            return Instantiate(NoteVisualPrefab);
        }
    }

    public void ReturnNoteVisual(RhythmNoteVisual visual)
    {
        _freeNoteVisuals.Push(visual);
    }

    public void RecordNoteHit(NoteResults result)
    {
        int score = 0;
        // Perfect and Good use their stage scores, Miss uses the penalty, and None scores 0. A hit
        // while the fail music plays swaps back to the main clip, and a miss while the main music
        // plays swaps to the alternate clip.
        if (result == NoteResults.Perfect || result == NoteResults.Good)
        {
            score = _activeStageData.NotePerfectScore;
            if (result == NoteResults.Good) { score = _activeStageData.NoteGoodScore; }

            if (_failMusicActive == true)
            {
                SwapMusic();
            }
        }
        else if (result == NoteResults.Miss)
        {
            score = _activeStageData.NoteMissPenalty;

            if (_failMusicActive == false)
            {
                SwapMusic();
            }
        }

        ScoreBar.AddPoints(score);

        // The counter changes by one per unit of score. Example: a penalty of -1 decrements once
        // and a good score of 2 increments twice. The score bar still gets the full score when no
        // counter is set.
        for (int i = 0; i < Mathf.Abs(score) && _activeStageData.StageScoreCounter != null; i++)
        {
            if (score > 0)
            {
                _activeStageData.StageScoreCounter.Increment();
            }
            else
            {
                _activeStageData.StageScoreCounter.Decrement();
            }
        }
    }

    private void ResetGameState()
    {
        // Clears queued notes on every registered target and zeroes all stage counters and result
        // indicators.
        foreach (RhythmMouseoverTarget target in _mouseTargets)
        {
            if (target != null)
            {
                target.ClearNotes();
            }
        }

        for (int i = 0; i < Stages.Count; i++)
        {
            if (Stages[i].StageScoreCounter != null)
            {
                Stages[i].StageScoreCounter.Set(0);
            }

            if (Stages[i].OnPassIncrementCounters != null)
            {
                foreach (CounterData counter in Stages[i].OnPassIncrementCounters)
                {
                    counter.Set(0);
                }
            }

            if (Stages[i].OnFailIncrementCounters != null)
            {
                foreach (CounterData counter in Stages[i].OnFailIncrementCounters)
                {
                    counter.Set(0);
                }
            }

            if (Stages[i].ResultIndicator != null)
            {
                Stages[i].ResultIndicator.ResetIndicator();
            }
        }
    }

    private void SwapMusic()
    {
        // Without an alternate clip nothing happens and the flag stays unchanged, so later misses
        // try again.
        if (_activeStageData.AlternateMusicClip != null)
        {
            GameManager.instance.MusicManager.SwapToAlternateClip(0f);
            _failMusicActive = !_failMusicActive;
            Debug.LogWarning("Swapping music! Fail music active: " + _failMusicActive);
        }
    }

    private void PrepStage()
    {
        // The start time is set even when no stage follows, so AdvanceStage still runs and reaches
        // EndGame.
        _prepStageStartTime = AudioSettings.dspTime + MusicPreloadScheduleTime;

        if (_activeStageIndex + 1 >= Stages.Count) { return; }

        RhythmStageData nextStageData = Stages[_activeStageIndex + 1];

        bool needsMusicSchedule = true;
        // Music is scheduled only when the next stage uses a different main clip; consecutive
        // stages sharing a clip keep the current music playing.
        if (_activeStageData != null && _activeStageData.MainMusicClip == nextStageData.MainMusicClip)
        {
            needsMusicSchedule = false;
        }

        if (needsMusicSchedule == true)
        {
            GameManager.instance.MusicManager.StartScheduledMusic(nextStageData.MainMusicClip, nextStageData.AlternateMusicClip, MusicPreloadScheduleTime);
        }
    }

    private void AdvanceStage()
    {
        if (_activeStageData != null)
        {
            // A stage passes when its score is at least PassingScore. Example: passing 10 with
            // score 10 passes, and score 9 fails. Stages without a counter or with PassingScore of
            // 0 or less skip this evaluation.
            if (_activeStageData.StageScoreCounter != null && _activeStageData.PassingScore > 0)
            {
                if (_activeStageData.PassingScore <= _activeStageData.StageScoreCounter.GetValue())
                {
                    if (_activeStageData.OnPassIncrementCounters != null)
                    {
                        foreach (CounterData counter in _activeStageData.OnPassIncrementCounters)
                        {
                            counter.Increment();
                        }
                    }

                    if (_activeStageData.ResultIndicator != null)
                    {
                        _activeStageData.ResultIndicator.OnSuccess();
                    }
                }
                else
                {
                    if (_activeStageData.OnFailIncrementCounters != null)
                    {
                        foreach (CounterData counter in _activeStageData.OnFailIncrementCounters)
                        {
                            counter.Increment();
                        }

                        if (_activeStageData.ResultIndicator != null)
                        {
                            _activeStageData.ResultIndicator.OnFail();
                        }
                    }
                }
            }

            if (_activeStageData.StageEndSequence != null)
            {
                _activeStageData.StageEndSequence.RunSequence();
            }

            foreach (RhythmMouseoverTarget target in _mouseTargets)
            {
                if (target)
                {
                    target.ClearNotes();
                }
            }
        }

        _failMusicActive = false;

        _activeStageIndex++;

        // Advancing past the last stage ends the game instead of starting a stage.
        if (_activeStageIndex >= Stages.Count)
        {
            EndGame();
            return;
        }

        _activeStageData = Stages[_activeStageIndex];
        StartStage(_activeStageData);
    }

    private void StartStage(RhythmStageData stageToStart)
    {
        if (stageToStart.HeaderMessages != null)
        {
            foreach (HeaderMessage msg in stageToStart.HeaderMessages)
            {
                HeaderMessage.AddNewMessage(msg);
            }
        }

        // The stage timer and pass count restart for each new stage.
        _activeStageTimer = 0.0f;
        _activeStageLoopCount = 0;

        if (stageToStart.StageStartSequence != null)
        {
            stageToStart.StageStartSequence.RunSequence();
        }

        // _activeStageData is the same object as stageToStart here, because AdvanceStage assigns
        // it before calling StartStage.
        if (_activeStageData.PassingScore > 0)
        {
            ScoreBar.InitBar(0.0f, stageToStart.PassingScore);
        }
        else
        {
            ScoreBar.DeactivateBar();
        }

        QueueNoteData(stageToStart);
    }

    private void QueueNoteData(RhythmStageData stage)
    {
        // Stages without a note sheet queue nothing.
        if (stage.StageNoteData != null)
        {
            int prevIndex = -1;
            foreach (RhythmNoteSheet.NoteEntry entry in stage.StageNoteData.NoteEntries)
            {
                int finalIndex = entry.NoteTargetIndex;
                // A target index of -1 picks a random target. The integer Random.Range excludes
                // its upper bound, so it picks slots 1 to Count-1 and never slot 0. It re-rolls to
                // avoid the same target twice in a row only when more than two slots exist,
                // because with two slots only slot 1 can be picked.
                if (finalIndex == -1)
                {
                    finalIndex = UnityEngine.Random.Range(1, _mouseTargets.Count);
                    while (finalIndex == prevIndex && _mouseTargets.Count > 2)
                    {
                        finalIndex = UnityEngine.Random.Range(1, _mouseTargets.Count);
                    }
                }
                prevIndex = finalIndex;

                _mouseTargets[finalIndex].QueueNote(entry);
            }
        }
    }

    private void NotifyActiveNotesOfLoop()
    {
        // Each registered target is told that stage time has restarted at zero.
        foreach (RhythmMouseoverTarget target in _mouseTargets)
        {
            if (target)
            {
                target.OnActiveStageTimeLooped();
            }
        }
    }
}
