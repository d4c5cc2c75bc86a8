using AdventureCore;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

/// <summary>
/// Automatically changes the volume of an AudioSource
/// based on the volume allocated for the audio type (effects or music)
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioAutoVolume : MonoBehaviour
{
	/// <summary>
	/// When true this follows the music volume; otherwise it follows the effects volume.
	/// </summary>
	[SerializeField]
	private bool music; 
	
	// private access
	private AudioSource _source;
	private RenderHeads.Media.AVProVideo.MediaPlayer _videoPlayer; 	
	
	private void Start()
	{
		_source = GetComponent<AudioSource>();
		// The video player is optional; when it is absent only the AudioSource is driven.
		_videoPlayer = GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
	}
	
	private void Update()
	{								
		// Without a GameManager the volume is left exactly as it was.
		if ( GameManager.instance == null )
		{
			return;
		}

		float vol;
		if(!music)
			vol = GameManager.instance._saveManager.Options.EffectsVolume;
		else
			vol = GameManager.instance._saveManager.Options.MusicVolume;

		// set audio source
		if(_source != null && _source.volume != vol)
		{
			_source.volume = vol;
		}

        // video volume
        if (_videoPlayer != null)
        {
	        // The stored field is set even when Control is still null, so the volume is kept for
	        // when playback opens.
	        _videoPlayer.m_Volume = vol;
	        if (_videoPlayer.Control != null)
	        {
		        _videoPlayer.Control.SetVolume(vol);
	        }
        }
	}
}
