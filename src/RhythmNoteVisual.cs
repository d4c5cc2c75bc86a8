/*
 * Moves one pooled note sprite in a straight line from its spawn point to its target over a given
 * time. StartNote begins the flight, ConsumeNote stops the movement and plays a hit or miss
 * animation, and ClearNote hides the object and returns it to RhythmMinigame's pool.
 */
using UnityEngine;

public class RhythmNoteVisual : MonoBehaviour
{
    public SpriteRenderer ArtSprite;

    private bool _isStarted;
    private float _currNoteTime;
    private float _totalTimeToTarget;
    private RhythmMouseoverTarget _target;
    private Vector3 _startingPos;
    private Color _debugColor;

    public void StartNote(RhythmMouseoverTarget target, float timeToTarget)
    {
        _currNoteTime = 0;
        _target = target;
        _totalTimeToTarget = timeToTarget;
        _startingPos = transform.position;
        _isStarted = true;

        // The sprite is flipped so it faces its direction of travel.
        if(_startingPos.x > target.transform.position.x)
        {
            // Moving left
            ArtSprite.flipX = false;
        }else
        {
            // Movingright
            ArtSprite.flipX = true;
        }

        gameObject.SetActive(true);
    }

    public void ConsumeNote(RhythmMinigame.NoteResults result)
    {
        _isStarted = false;
        Animator animator = GetComponent<Animator>();
        if(result == RhythmMinigame.NoteResults.Miss)
        {
            animator.SetTrigger("Miss");
        }else
        {
            animator.SetTrigger("Hit");
        }
    }

    public void ClearNote()
    {
        _isStarted = false;
        gameObject.SetActive(false);
        RhythmMinigame.instance.ReturnNoteVisual(this);
    }

    public void SetDebugColor(Color debugColor)
    {
        _debugColor = debugColor;
    }

    // Update is called once per frame
    void Update()
    {
        if(_isStarted)
        {
            _currNoteTime += Time.deltaTime;
            // A zero or negative travel time snaps the note to the target on its first update. The
            // target's position is read every frame, so the note follows a moving target.
            if(_currNoteTime >= _totalTimeToTarget)
            {
                transform.position = _target.transform.position;
            }else
            {
                transform.position = Vector3.Lerp(_startingPos, _target.transform.position, _currNoteTime / _totalTimeToTarget);
            }
        }
    }

    private void LateUpdate()
    {
        // In debug mode, the colour set by RhythmMouseoverTarget overrides the sprite colour every
        // frame after Update.
        if(RhythmMinigame.instance.DebugColorNoteVisuals)
        {
            ArtSprite.color = _debugColor;
        }
    }
}
