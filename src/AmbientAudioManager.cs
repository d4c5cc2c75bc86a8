using System.Collections;
using System.Linq;
using AdventureCore;
using UnityEngine;

public class AmbientAudioManager : MonoBehaviour
{
    private AudioSourceManager sourceManager;
    ArrayList activeAudioObjects = new ArrayList();
    bool SoundsPaused = false;

    //initialization
    private void Awake()
    {
        sourceManager = GetComponent<AudioSourceManager>();
    }

    /// <summary>
    /// Sources whose clip is absent from the new list are stopped. Clips already playing keep going
    /// uninterrupted, and only new clips start. The backwards loop keeps RemoveAt from skipping
    /// entries.
    /// </summary>
    public void InitializeAmbientSounds(AudioClip[] _clips)
    {
        //clear all audio that might be still left over

        for (int i = activeAudioObjects.Count-1; i >= 0; --i)
        {
            //if this clip isn't in the new clips list
            if (!_clips.Contains(((AudioSourceObject)activeAudioObjects[i]).GetComponent<AudioSource>().clip))
            {
                ((AudioSourceObject)activeAudioObjects[i]).StopSound();
                activeAudioObjects.RemoveAt(i);
            }
        }


        //now begin the song for any songs that aren't already playing
        for (int i = 0; i < _clips.Length; ++i)
        {
            // A clip listed twice starts once, because the first copy is already active when the
            // second is checked.
            if(ShouldClipBePlayed(_clips[i]))
            {
                activeAudioObjects.Add(sourceManager.PlaySound(_clips[i], true));

                //if the sounds are paused right now, don't start them yet
                if(SoundsPaused)
                    ((AudioSourceObject)activeAudioObjects[activeAudioObjects.Count-1]).Pause();
            }           
        }
        
    }

    public bool ShouldClipBePlayed(AudioClip _clip)
    {
        for(int i = 0; i < activeAudioObjects.Count; ++i)
        {
            if(((AudioSourceObject)activeAudioObjects[i]).GetComponent<AudioSource>().clip == _clip)
            {
                return false;
            }
        }

        return true;   
    }

    public void ClearAmbientAudio()
    {
        for(int i = activeAudioObjects.Count-1; i >= 0; --i)
        {
            ((AudioSourceObject)activeAudioObjects[i]).StopSound();
            activeAudioObjects.RemoveAt(i);
        }
    }

    #region Pausing

    //pause all music
    public void PauseAmbientAudio()
    {
        SoundsPaused = true;
        for(int i = 0; i < activeAudioObjects.Count; ++i)
        {
            ((AudioSourceObject) activeAudioObjects[i]).Pause();
        }
    }

    //continue any paused music
    public void ContinueAmbientAudio()
    {
        // Continue does nothing unless Pause ran first.
        if(!SoundsPaused)
        {
            return;
        }

        for(int i = 0; i < activeAudioObjects.Count; ++i)
        {
            ((AudioSourceObject) activeAudioObjects[i]).Continue();
        }

        SoundsPaused = false;
    }

    #endregion
}
