using System.Collections;
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;
using UnityEngine.Audio;

    /// <summary>
    /// A pool of AudioSourceObject children. audioObjects holds idle players and activeAudioObjects
    /// holds players in use. Rebatch moves a player back to idle.
    /// </summary>
    public class AudioSourceManager : MonoBehaviour
    {
        ArrayList audioObjects = new ArrayList();
        
        ArrayList activeAudioObjects = new ArrayList();

        public AudioSourceObject ObjectTemplate;

        [SerializeField]
        private AudioMixer mixer;
        AudioMixerGroup mixMaster;
        bool _muteSFXAudio = false;

        #region initialization
        private void Awake()
        {
            // gets all the active sound players at runtime
            // this allows any number of sounds to technically be played at once
            // although performance drops if you play too many sounds at once
            audioObjects.AddRange(GetComponentsInChildren<AudioSourceObject>());
            
            VolumeChange();
        }
        #endregion

        #region muting
		public void MuteSFX()
		{
			_muteSFXAudio = true;
            VolumeChange();
        }

		public void UnmuteSFX()
		{
			_muteSFXAudio = false;
            VolumeChange();
        }

        public void VolumeChange()
        {
            // Converts linear volume to decibels. 1 gives 0 dB, 0.5 gives about -6 dB and 0.1
            // gives -20 dB. A volume of 0 gives negative infinity from Log10.
            float vol = Mathf.Log10(GameManager.instance._saveManager.Options.EffectsVolume) * 20.0f;
            // -80 dB is the lowest level of a Unity mixer and is heard as silence.
            if (_muteSFXAudio)
                vol = -80;

            // "MasterVol" must be exposed as a parameter on this mixer.
            mixer.SetFloat("MasterVol", vol);
        }
        #endregion

		#region playing sound
        public AudioSourceObject PlaySound(string mixGroupName, AudioClip audio, bool looped)
        {
            // Only the first matching group is used. With no match, the other overload lets the
            // player choose a group by clip name or "Default".
            AudioMixerGroup[] mixGroups = mixer.FindMatchingGroups(mixGroupName);

            if(mixGroups != null && mixGroups.Length > 0)
            {
                return PlaySound(audio, looped, mixGroups[0]);
            }
            else
            {
                return PlaySound(audio, looped);
            }
        }

		// sets a sound to be played
		public AudioSourceObject PlaySound(AudioClip _audio, bool _looped = false, AudioMixerGroup _mixGroup = null)
		{
			// if there are available audio sources
			if(audioObjects.Count > 0)
			{
				((AudioSourceObject)audioObjects[0]).PlaySound(_audio, mixer, _looped, _mixGroup);
				// The object is appended before it leaves the pool, so the last element of
				// activeAudioObjects is the one returned below.
				activeAudioObjects.Add(audioObjects[0]);
				audioObjects.RemoveAt(0);

				return (AudioSourceObject)activeAudioObjects[activeAudioObjects.Count-1];
			}
			else
			{
				// otherwise, instantiate a new audio source
				AudioSourceObject newAudio = GameObject.Instantiate(ObjectTemplate, this.transform);
				newAudio.PlaySound(_audio, mixer, _looped, _mixGroup);
				activeAudioObjects.Add(newAudio);
				return newAudio;
			}
		}
        #endregion

		#region Sound checking
		// stop a sound that's playing
		public void StopSound(AudioClip _audio)
		{
			// Only the first active player with this clip that is still playing is stopped. The
			// break also ends the loop after Rebatch shrinks the list.
			for(int i = 0; i < activeAudioObjects.Count; ++i)
			{
				if(((AudioSourceObject)activeAudioObjects[i]).GetComponent<AudioSource>().clip == _audio)
				{
					if(((AudioSourceObject)activeAudioObjects[i]).GetComponent<AudioSource>().isPlaying)
					{
						((AudioSourceObject)activeAudioObjects[i]).GetComponent<AudioSource>().Stop();
						Rebatch( (AudioSourceObject)activeAudioObjects[i] );
						break;
					}
				}
			}
		}

        public bool SoundIsPlaying(AudioClip _clip)
        { 
            for(int i = 0; i < activeAudioObjects.Count; ++i)
			{
				// A player counts here until it is rebatched, even if its AudioSource has already
				// stopped.
				if(((AudioSourceObject)activeAudioObjects[i]).GetComponent<AudioSource>().clip == _clip)
				{
					return true;
				}
			}

            return false; 
        }

		// puts the objects back in the main queue 
		public void Rebatch(AudioSourceObject _obj)
		{
			//if we're still using this object, get it out of that group
			if(activeAudioObjects.Contains(_obj))
			{
				// Both Contains checks make Rebatch repeatable without pooling an object twice.
				activeAudioObjects.Remove(_obj);
			}

			// return it to the pool of available audio objects
			if(!audioObjects.Contains(_obj))
			{
				audioObjects.Add(_obj);
			}
		}        
        #endregion
    }
