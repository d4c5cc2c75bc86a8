/*
 * Invokes a UnityEvent once a clip's length has passed, restarting the wait on each new request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OnSoundEnd : MonoBehaviour
{
    [SerializeField]
    private UnityEvent EndOfSound;

    Coroutine function;

    public void DoSomethingWhenSoundIsOver(AudioClip _clip)
    {
        // Cancelling first keeps only one wait pending, so a second clip replaces the first clip's
        // timer.
        Cancel();
        function = StartCoroutine(WaitForSoundEnd(_clip.length));  
    }

    public void Cancel()
    {
        if(function != null)
            StopCoroutine(function);
    }

    IEnumerator WaitForSoundEnd(float _length)
    {
        // Waits in scaled game time based on the clip length, without checking actual playback.
        yield return new WaitForSeconds(_length);
        EndOfSound.Invoke();
    }
}
