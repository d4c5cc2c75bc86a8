/*
 * Pooled audio player that lives under an AudioSourceManager parent. PlaySound routes the clip to
 * an explicit mixer group if one is given, otherwise to a group matching the clip's name,
 * otherwise to "Default". The object returns itself to the parent through Rebatch when a
 * non-looping clip finishes or StopSound is called. Pause cancels that return timer, and Continue
 * re-arms it for the time still left.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

namespace AdventureCore
{
public class AudioSourceObject : MonoBehaviour {

    private AudioSourceManager _batchObject;
	private AudioSource source;
    private Coroutine clearCoroutine = null;


	// Use this for initialization
	void Awake () {
		source = GetComponent<AudioSource>();

		if (!source) {
			source = gameObject.AddComponent<AudioSource>();
		}

        // The parent must carry an AudioSourceManager, because every return path calls Rebatch on
        // it.
        _batchObject = transform.parent.GetComponent<AudioSourceManager>();
	}

    public void PlaySound(AudioClip _clip, AudioMixer _mixer, bool looped = false, AudioMixerGroup mixerGroup = null)
    {
        source.clip = _clip;
        source.loop = looped;

        if (mixerGroup != null)
        {
            source.outputAudioMixerGroup = mixerGroup;
        }
        else if (source.clip != null && _mixer.FindMatchingGroups(source.clip.name) != null && _mixer.FindMatchingGroups(source.clip.name).Length > 0) //if this has a matching mixergroup on the mixer, go ahead and set that
        {
            source.outputAudioMixerGroup = _mixer.FindMatchingGroups(source.clip.name)[0];
        }
        else //just default master
        {
            source.outputAudioMixerGroup = _mixer.FindMatchingGroups("Default")[0];
        }

        if(!looped)
        {
            // Only one-shot clips get a return timer, so a looped clip keeps this object busy
            // until StopSound.
            clearCoroutine = StartCoroutine(ClearWhenDone(_clip.length));
        }

        source.Play();
    }

    IEnumerator ClearWhenDone(float _length)
    {
        yield return new WaitForSeconds(_length); 
        _batchObject.Rebatch(this);
    }

    public void StopSound()
    {
        if (clearCoroutine != null)
        {
            StopCoroutine(clearCoroutine);
        }
        
        source.Stop();
        _batchObject.Rebatch(this);
    }

    public void Pause()
    {
        source.Pause();
        if (clearCoroutine != null)
        {
            StopCoroutine(clearCoroutine);
        }
    }

    public void Continue()
    {
        source.Play();
        if (!source.loop)
        {
            // The remaining time is clip length minus play position, so a 3 s clip paused at 1.2 s
            // returns to the pool after 1.8 s.
            clearCoroutine = StartCoroutine(ClearWhenDone(source.clip.length - source.time));
        }
    }
}
}
