/*
 * Runs one hit target of the rhythm minigame: it turns note-sheet entries into timed notes,
 * launches a pooled note visual when each note must set off, and grades player input against the
 * notes in flight. QueueNote picks a random spawn point and works back from the note's hit time to
 * a launch time. Update moves a note from the queued list to the active list once stage time
 * reaches that launch time, and drops active notes that run past the late edge of the good window
 * as misses. A mouse-over or the keyboard shortcut calls OnTargetTrigger, which plays a pooled
 * glow, grades the first active note close enough in time, and reports the result to
 * RhythmMinigame. Start registers the target with the minigame and copies the spawn points that
 * QueueNote draws from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using AdventureCore;

public class RhythmMouseoverTarget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public int TargetIndex = -1;
    public Transform StartingLocationsContainer = null;
    public AudioClip OnHitSFX = null;
    public GameObject GlowPrefab = null;
    /// <summary>
    /// Number of glow objects created in Start; presses made while every glow is still animating
    /// show no glow.
    /// </summary>
    public int MaxGlows = 4;

    public Sprite PerfectVFXSprite;
    public Sprite GoodVFXSprite;
    public Sprite MissVFXSprite;
    public SpriteRenderer VFXSpriteRenderer;
    public KeyCode KeyboardShortcut = KeyCode.None;

    /// <summary>
    /// Filled in Start from the children of StartingLocationsContainer; each queued note picks one
    /// at random.
    /// </summary>
    private List<Transform> _startingLocations = new List<Transform>();
    /// <summary>
    /// Notes waiting for their launch time; they have no visual yet.
    /// </summary>
    private List<RuntimeNoteData> _queuedNotes = new List<RuntimeNoteData>();
    /// <summary>
    /// Notes whose visual is travelling toward this target; only these can be graded by a press or
    /// dropped by the miss check.
    /// </summary>
    private List<RuntimeNoteData> _activeNotes = new List<RuntimeNoteData>();
    /// <summary>
    /// Idle glow objects; a glow moves to _activeGlows while it animates and comes back once its
    /// SpriteRenderer is disabled.
    /// </summary>
    private Stack<GameObject> _freeGlows = new Stack<GameObject>();
    private List<SpriteRenderer> _activeGlows = new List<SpriteRenderer>();
    private Animator _vfxAnimator;

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnTargetTrigger();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Only active notes own a visual, so only they need ClearNote, which hands the visual back to
    /// the minigame's pool; queued notes are simply dropped.
    /// </summary>
    public void ClearNotes()
    {
        for(int i = 0; i < _activeNotes.Count; ++i)
        {
            _activeNotes[i].NoteVisual.ClearNote();
        }
        _activeNotes.Clear();
        _queuedNotes.Clear();
    }

    /// <summary>
    /// Turns a note-sheet entry into runtime data and queues it; no visual exists until Update
    /// reaches its launch time.
    /// </summary>
    public void QueueNote(RhythmNoteSheet.NoteEntry newNote)
    {
        RuntimeNoteData newRuntimeNote = new RuntimeNoteData();
        newRuntimeNote.NoteEntry = newNote;
        newRuntimeNote.StartingPos = GetStartingPostion(); 
        newRuntimeNote.NoteVisual = null;

        // Launch time is the hit time minus travel time: a spawn point 10 units away at a
        // NoteSpeed of 5 takes 2 seconds, so a note at 8.0 launches at stage time 6.0.
        float distanceToTarget = (transform.position - newRuntimeNote.StartingPos).magnitude;
        float timeToReachTarget = distanceToTarget / RhythmMinigame.instance.NoteSpeed;
        newRuntimeNote.NoteStartTime = newRuntimeNote.NoteEntry.NoteTime - timeToReachTarget;
        // The offset stays zero unless OnActiveStageTimeLooped runs while the note is active.
        newRuntimeNote.NoteTimeOffset = 0;
        _queuedNotes.Add(newRuntimeNote);
    }

    /// <summary>
    /// Called when the stage clock wraps: each active note stores the ActiveStageTime reported at
    /// that moment, and that value is added to later stage-time readings in the miss check and in
    /// OnTargetTrigger. Queued notes are not adjusted.
    /// </summary>
    public void OnActiveStageTimeLooped()
    {
        for(int i = 0; i < _activeNotes.Count; ++i)
        {
            _activeNotes[i].NoteTimeOffset = (float)RhythmMinigame.instance.ActiveStageTime;
        }
    }

    private Vector3 GetStartingPostion()
    {
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Count -
        // 1 can be chosen.
        int randomIndex = UnityEngine.Random.Range(0, _startingLocations.Count);
        return _startingLocations[randomIndex].position;
    }

    private void Start()
    {
        // Register me with the minigame
        RhythmMinigame.instance.RegisterMouseTarget(this);

        // Get my VFX animator
        _vfxAnimator = VFXSpriteRenderer.GetComponent<Animator>();
        
        // Copy over the starting locations
        for(int i = 0; i < StartingLocationsContainer.childCount; ++i)
        {
            _startingLocations.Add(StartingLocationsContainer.GetChild(i));
        }

        for(int i = 0; i < MaxGlows; ++i)
        {
            // Create some glow objects and throw them in the stack
            GameObject newGlow = GameObject.Instantiate(GlowPrefab, transform);
            // Glows are parented to this target's transform.
            _freeGlows.Push(newGlow);
        }
    }

    private void Update()
    {
        // A key press goes through the same OnTargetTrigger path as a mouse-over, so both inputs
        // are graded identically.
        if(Input.GetKeyDown(KeyboardShortcut))
        {
            OnTargetTrigger();
        }

        // Check all queued notes to see if we should activate them
        for(int i = 0; i < _queuedNotes.Count; ++i)
        {
            // Once stage time reaches the note's computed start time, a pooled visual is placed at
            // the spawn point and given the time left until the hit.
            if(_queuedNotes[i].NoteStartTime <= RhythmMinigame.instance.ActiveStageTime)
            {
                // Start the note and move it into the active list
                RhythmNoteVisual newNote = RhythmMinigame.instance.GetNoteVisual();
                newNote.transform.position = _queuedNotes[i].StartingPos;
                // Travel time is recomputed from the current stage time, so a note launched a
                // frame late still arrives on its NoteTime: launched at 6.02 for a note at 8.0, it
                // gets 1.98 seconds.
                newNote.StartNote(this, _queuedNotes[i].NoteEntry.NoteTime - (float)RhythmMinigame.instance.ActiveStageTime);
                _queuedNotes[i].NoteVisual = newNote;
                _activeNotes.Add(_queuedNotes[i]);
                _queuedNotes.RemoveAt(i);
                // Removing shifts the next note into slot i, so i steps back to avoid skipping it.
                --i;
            }
        }

        // Active notes check to see if we should remove them (as a miss) if
        // they are past the window
        for(int i = 0; i < _activeNotes.Count; ++i)
        {
            // Positive when the note is late: with NoteTime 8.0, no offset and stage time 8.15,
            // the value is 0.15, which exceeds a GoodWindow of 0.1 and counts as a miss. Early
            // notes give negative values and are never dropped here.
            float timeFromActorTarget = (float)RhythmMinigame.instance.ActiveStageTime + _activeNotes[i].NoteTimeOffset - _activeNotes[i].NoteEntry.NoteTime;
            if(timeFromActorTarget > RhythmMinigame.instance.GoodWindow)
            {
                // Missed
                _activeNotes[i].NoteVisual.ConsumeNote(RhythmMinigame.NoteResults.Miss);
                RhythmMinigame.instance.RecordNoteHit(RhythmMinigame.NoteResults.Miss);
                ShowResultVFX(RhythmMinigame.NoteResults.Miss);
                _activeNotes.RemoveAt(i);
                // The break stops the scan after one removal, so at most one note is dropped as a
                // miss per frame and any others past the window wait for later frames.
                break;
            }else if(RhythmMinigame.instance.DebugColorNoteVisuals)
            {
                // Debug colours use the same absolute-distance thresholds as OnTargetTrigger, so
                // green, cyan and red show what a press right now would score; white means out of
                // range.
                float timeAbs = Mathf.Abs(timeFromActorTarget);
                if(timeAbs <= RhythmMinigame.instance.PerfectWindow)
                {
                    _activeNotes[i].NoteVisual.SetDebugColor(Color.green);
                }else if(timeAbs <= RhythmMinigame.instance.GoodWindow)
                {
                    _activeNotes[i].NoteVisual.SetDebugColor(Color.cyan);
                }else if(timeAbs <= RhythmMinigame.instance.MissWindow)
                {
                    _activeNotes[i].NoteVisual.SetDebugColor(Color.red);
                }else
                {
                    _activeNotes[i].NoteVisual.SetDebugColor(Color.white);
                }
            }
        }

        // Clear out inactive glows
        for(int i = 0; i < _activeGlows.Count; ++i)
        {
            // A glow counts as finished once its SpriteRenderer is disabled; it then goes back on
            // the free stack for reuse.
            if(!_activeGlows[i].enabled)
            {
                _freeGlows.Push(_activeGlows[i].gameObject);
                _activeGlows.RemoveAt(i);
                --i;
            }
        }
    }

    private void OnTargetTrigger()
    {
        // Get a glow object and trigger its animation
        if(_freeGlows.Count > 0)
        {
            // With every glow busy, no glow plays, but grading and the sound still happen.
            GameObject nextGlow = _freeGlows.Pop();
            nextGlow.GetComponent<Animator>().SetTrigger("Glow");
            _activeGlows.Add(nextGlow.GetComponent<SpriteRenderer>());
        }

        // Determine if I'm on beat or not
        bool hit = false;
        RhythmMinigame.NoteResults noteResult = RhythmMinigame.NoteResults.None;
        // Active notes are scanned in launch order, and the first one within MissWindow is graded
        // and consumed even if a later note would score better. A press with no note in range
        // records nothing, but the sound still plays.
        for(int i = 0; i < _activeNotes.Count; ++i)
        {
            // Find the delta
            float delta = Mathf.Abs(_activeNotes[i].NoteEntry.NoteTime - ((float)RhythmMinigame.instance.ActiveStageTime + _activeNotes[i].NoteTimeOffset));
            if(delta <= RhythmMinigame.instance.PerfectWindow)
            {
                // Perfect!
                noteResult = RhythmMinigame.NoteResults.Perfect;
                hit = true;
            }else if(delta <= RhythmMinigame.instance.GoodWindow)
            {
                // Good!
                noteResult = RhythmMinigame.NoteResults.Good;
                hit = true;
            }else if(delta <= RhythmMinigame.instance.MissWindow)
            {
                // Miss!
                noteResult = RhythmMinigame.NoteResults.Miss;
                hit = true;
            }

            // If this note hit, break out of the loop and don't check for any other notes
            if(hit)
            {
                // The visual only plays its hit or miss animation here; removing the note from the
                // active list stops it being graded again or later dropped as a miss.
                _activeNotes[i].NoteVisual.ConsumeNote(noteResult);
                _activeNotes.RemoveAt(i);
                break;
            }
        }

        // If we hit a note, record it and show the result
        if(hit)
        {
            RhythmMinigame.instance.RecordNoteHit(noteResult);
            ShowResultVFX(noteResult);
        }

        // Play the trigger sound
        if(OnHitSFX != null)
        {
            GameManager.instance.AudioSourceManager.PlaySound(OnHitSFX);
        }
    }

    /// <summary>
    /// Picks the sprite for the grade; NoteResults.None or an unassigned sprite returns early and
    /// shows nothing.
    /// </summary>
    private void ShowResultVFX(RhythmMinigame.NoteResults result)
    {
        Sprite newSprite = null;
        if(result == RhythmMinigame.NoteResults.Perfect)
        {
            newSprite = PerfectVFXSprite;
        }else if(result == RhythmMinigame.NoteResults.Good)
        {
            newSprite = GoodVFXSprite;
        }else if(result == RhythmMinigame.NoteResults.Miss)
        {
            newSprite = MissVFXSprite;
        }

        if(newSprite == null)
        {
            return;
        }

        _vfxAnimator.SetTrigger("Show");
        VFXSpriteRenderer.sprite = newSprite;
    }

    /// <summary>
    /// Per-note state that moves from the queued list to the active list; NoteVisual stays null
    /// until launch.
    /// </summary>
    private class RuntimeNoteData
    {
        public RhythmNoteSheet.NoteEntry NoteEntry;
        public Vector3 StartingPos;
        public float NoteStartTime;
        public RhythmNoteVisual NoteVisual;
        public float NoteTimeOffset; // This is used if the stage time loops, we need to offset all the notes
    }
}
