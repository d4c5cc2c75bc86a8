/*
 * Plays music for each scene by crossfading between two paired AudioSources, each bound to a mixer
 * snapshot at the same index, so switching music means flipping _activeMixIndex and transitioning
 * to that snapshot. Scene music comes from the _sceneMusic table, which Start loads into a
 * dictionary before any lookup. Scheduled music is queued on ReserveSources at a DSP time, and
 * Update swaps each reserve into ActiveSources once it reports playing. Pause, counter and stop
 * calls all share the same index, clip and flag state, so they must keep the active and alternate
 * indices consistent.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;
using AdvancedInspector;

namespace AdventureCore
{
	public class MusicManager : MonoBehaviour
	{
		/// <summary>
		/// Entry i is faded in by _mixerSnapshots[i]; the code only ever indexes these lists with 0
		/// or 1.
		/// </summary>
		public List<AudioSource> ActiveSources = new List<AudioSource>();
		/// <summary>
		/// Sources loaded for scheduled playback; each one trades places with an ActiveSources
		/// entry once it starts.
		/// </summary>
		public List<AudioSource> ReserveSources = new List<AudioSource>();

		[Descriptor]
		[SerializeField] private SceneMusic[] _sceneMusic;

		[SerializeField] private AudioMixerSnapshot _silence;
		[SerializeField] private AudioMixerSnapshot[] _mixerSnapshots;

		[SerializeField] float _transitionTime = 0.5f;
		public float TransitionTime { get { return _transitionTime; } }

		public CounterData StopMusicCounter;
		public CounterData MuteMusicCounter;

		/// <summary>
		/// Always 0 or 1; the other value is treated as the alternate index throughout.
		/// </summary>
		int _activeMixIndex = 0;
		bool _silenceSnapshotActive = true;

		AudioClip _currentClip;
		AudioClip _alternateClip;

		bool _activeClipScheduled;
		bool _alternateClipScheduled;
		/// <summary>
		/// Despite the name, this holds an absolute DSP time: dspTime plus the start delay, pushed
		/// later by each pause.
		/// </summary>
		double _scheduledClipDelay;
		/// <summary>
		/// Reserve index of the main scheduled clip; the alternate scheduled clip uses the other
		/// index.
		/// </summary>
		int _scheduledClipActiveIndex;

		Dictionary<string, SceneMusic> _sceneMusicDict = new Dictionary<string, SceneMusic>();
		SceneMusic _currentSceneMusic;

		double _pauseStartTimer;
		bool _activeClipPaused;
		bool _alternateClipPaused;

		Coroutine _introToBodyCoroutine = null;

		/// <summary>
		/// If the scene does not start its music early, the active snapshot is applied at once so
		/// the mix is not left on silence.
		/// </summary>
		private void Start()
		{
			VolumeChange();
			foreach (SceneMusic curSceneMusic in _sceneMusic) 
			{
				// A later entry with the same SceneName replaces an earlier one.
				_sceneMusicDict[curSceneMusic.SceneName] = curSceneMusic;
			}

			string curScene = SceneWrangler.instance.ActiveScene;
            if (MusicStartsEarlyForScene(curScene))
            {
                StartMusicForScene(curScene);
            }
            else
            {
                _mixerSnapshots[_activeMixIndex].TransitionTo(0f);
                _silenceSnapshotActive = false;
            }
		}

		private void Update()
		{
			// PlayScheduled gives no start callback, so isPlaying is polled every frame to detect
			// when the queued source begins.
			if (_activeClipScheduled) {
				if (ReserveSources[_scheduledClipActiveIndex].isPlaying) {
					AudioSource temp = ActiveSources[_activeMixIndex];
					ActiveSources[_activeMixIndex] = ReserveSources[_scheduledClipActiveIndex];
					ReserveSources[_scheduledClipActiveIndex] = temp;
					_currentClip = ActiveSources[_activeMixIndex].clip;
					// The outgoing source stops looping and plays out its clip, unless it is under
					// 0.25 s in. For example, at 0.1 s it stops; at 3.0 s it runs to its end.
					temp.loop = false;
					if (temp.time - 0.25f < 0f) 
					{
						temp.Stop();
					}

					_activeClipScheduled = false;
					if (_silenceSnapshotActive) {
						_mixerSnapshots[_activeMixIndex].TransitionTo(0f);
						_silenceSnapshotActive = false;
					}

					// A source that starts during a pause is paused again at once, so the music
					// stays silent until UnpauseMusic.
					if (_activeClipPaused) {
						ActiveSources[_activeMixIndex].Pause();
					}
				}
			}

			if (_alternateClipScheduled) {
				// Mirrors the block above for the alternate pair, using the opposite active and
				// reserve indices.
				int alternateIndex = _activeMixIndex == 0 ? 1 : 0;
				int alternateReserveIndex = _scheduledClipActiveIndex == 0 ? 1 : 0;
				if (ReserveSources[alternateReserveIndex].isPlaying) {
					AudioSource temp = ActiveSources[alternateIndex];
					ActiveSources[alternateIndex] = ReserveSources[alternateReserveIndex];
					ReserveSources[alternateReserveIndex] = temp;
					_alternateClip = ActiveSources[alternateIndex].clip;
					temp.loop = false;
					if (temp.time - 0.25f < 0f) 
					{
						temp.Stop();
					}

					_alternateClipScheduled = false;

					if (_alternateClipPaused) {
						ActiveSources[alternateIndex].Pause();
					}
				}
			}
		}

		/// <summary>
		/// Scheduled starts are pushed to double.MaxValue so they cannot fire while paused; the
		/// pause start is recorded for UnpauseMusic.
		/// </summary>
		public void PauseMusic() 
		{
			int alternateActiveIndex = _activeMixIndex == 0 ? 1 : 0;
			if (ActiveSources[_activeMixIndex].isPlaying) 
			{
				ActiveSources[_activeMixIndex].Pause();
				_activeClipPaused = true;
			}

			if (ActiveSources[alternateActiveIndex].isPlaying) 
			{
				ActiveSources[alternateActiveIndex].Pause();
				_alternateClipPaused = true;
			}

			if (_activeClipScheduled) 
			{
				ReserveSources[_scheduledClipActiveIndex].SetScheduledStartTime(double.MaxValue);

			}

			if (_alternateClipScheduled) 
			{
				int reserveIndex = _scheduledClipActiveIndex == 0 ? 1 : 0;
				ReserveSources[reserveIndex].SetScheduledStartTime(double.MaxValue);
			}
			_pauseStartTimer = AudioSettings.dspTime;
		}

		//Returns the amount of pause time for a stop timer to use
		public double UnpauseMusic()
		{
			// For example, a start scheduled at 100.0, paused at 98.0 and resumed at 101.0 gives a
			// 3.0 s pause and a new start of 103.0, which keeps the 2.0 s that remained.
			double timePausedDuration = AudioSettings.dspTime - _pauseStartTimer;
			_scheduledClipDelay += timePausedDuration;

            int alternateActiveIndex = _activeMixIndex == 0 ? 1 : 0;

			if (_activeClipPaused) 
			{
				ActiveSources[_activeMixIndex].UnPause();
				_activeClipPaused = false;
			}

			if (_alternateClipPaused) 
			{
				ActiveSources[alternateActiveIndex].UnPause();
				_alternateClipPaused = false;
			}

			if (_activeClipScheduled) 
			{
				ReserveSources[_scheduledClipActiveIndex].SetScheduledStartTime(_scheduledClipDelay);
			}

			if (_alternateClipScheduled) 
			{
				int reserveIndex = _scheduledClipActiveIndex == 0 ? 1 : 0;
				ReserveSources[reserveIndex].SetScheduledStartTime(_scheduledClipDelay);
			}

			return timePausedDuration;
		}	

		public void StartMusicForScene(string sceneName) 
		{
			// TryGetValue also overwrites _currentSceneMusic, with null on a miss. Music only
			// starts while StopMusicCounter is zero.
			if (_sceneMusicDict.TryGetValue(sceneName, out _currentSceneMusic) && StopMusicCounter.GetValue() == 0) 
			{
				// Scenes with scheduled music are left to StartScheduledMusic.
				if (_currentSceneMusic.UsesScheduledMusic) {
					return;
				}

                AudioClip intro = _currentSceneMusic.GetIntro(); 

				// Cancelling any pending intro stops an old coroutine from later switching to a
				// stale body clip.
				if (_introToBodyCoroutine != null) 
                {
                    StopCoroutine(_introToBodyCoroutine);
                    _introToBodyCoroutine = null;
				}

                if (intro == null) 
                {
                    AudioClip body = _currentSceneMusic.GetMusic();
                    ChangeClip(body);
                } 
                else 
                {
                    _introToBodyCoroutine = StartCoroutine(IntroToBodyCoroutine(intro, _currentSceneMusic.GetMusic()));
                }
			} 
			else 
			{
				// Either the scene has no music or music is stopped, so the mix fades to silence.
				if (_introToBodyCoroutine != null) 
                {
                    StopCoroutine(_introToBodyCoroutine);
                    _introToBodyCoroutine = null;
				}

                _currentSceneMusic = null;
				ChangeClip(null);
			}
		}

		/// <summary>
		/// Both clips get the same DSP start time, so they start together and SwapToAlternateClip
		/// can crossfade between them in step.
		/// </summary>
		public void StartScheduledMusic(AudioClip clip, AudioClip alternativeClip, float startDelay) 
		{
			_scheduledClipDelay = AudioSettings.dspTime + startDelay;
			ReserveSources[_activeMixIndex].clip = clip;
			ReserveSources[_activeMixIndex].loop = true;
			ReserveSources[_activeMixIndex].PlayScheduled(_scheduledClipDelay);

			_activeClipScheduled = true;
			_scheduledClipActiveIndex = _activeMixIndex;
			//swap to other active source after clip time

			if (alternativeClip != null) {
				int alternativeReserveIndex = _activeMixIndex == 0 ?  1 : 0;
				ReserveSources[alternativeReserveIndex].clip = alternativeClip;
				ReserveSources[alternativeReserveIndex].loop = true;
				ReserveSources[alternativeReserveIndex].PlayScheduled(_scheduledClipDelay);
				_alternateClipScheduled = true;
			}
		}

		/// <summary>
		/// Only the snapshot and the clip references change; both sources keep playing and just
		/// trade audibility over swapTime seconds.
		/// </summary>
		public void SwapToAlternateClip(float swapTime) {
			_activeMixIndex = _activeMixIndex == 0 ? 1 : 0;
			_mixerSnapshots[_activeMixIndex].TransitionTo(swapTime);
			AudioClip temp = _currentClip;
			_currentClip = _alternateClip;
			_alternateClip = temp;
		}

		/// <summary>
		/// A clip that is already current is ignored, so repeated calls do not restart it. An
		/// override of -1 means the default _transitionTime is used.
		/// </summary>
		private void ChangeClip(AudioClip clip, float overrideTransitionTime = -1f)
		{
			if (clip == _currentClip) 
			{
				return;
			}

			_currentClip = clip;
            float transitionTime = _transitionTime;

            if (overrideTransitionTime != -1f) {
                transitionTime = overrideTransitionTime;
            }

			if (clip == null) 
			{
				_silence.TransitionTo(transitionTime);
                _currentClip = clip;
				_silenceSnapshotActive = true;
			} 
			else 
			{
				// The new clip starts on the idle source, and its snapshot then fades in over the
				// old one. For example, with index 0 active, the clip plays on source 1 and
				// snapshot 1 takes over.
				_activeMixIndex = _activeMixIndex == 0 ? 1 : 0;
				ActiveSources[_activeMixIndex].clip = clip;
				ActiveSources[_activeMixIndex].Play();		
				_mixerSnapshots[_activeMixIndex].TransitionTo(transitionTime);
				_silenceSnapshotActive = false;
			}
		}

        /// <summary>
        /// Sets every AudioSource on this object to the saved music volume.
        /// </summary>
        public void VolumeChange()
        {
            AudioSource[] sources = this.GetComponents<AudioSource>();

			for (int i = 0; i < sources.Length; i++)
            {
				if (sources[i] == null) 
				{
					continue;
				}
                sources[i].volume = GameManager.instance._saveManager.Options.MusicVolume;
            }
        }

		/// <summary>
		/// Changes volume without touching the saved option, and VolumeChange restores it.
		/// </summary>
		public void SetVolumeTempChange(float newVolume)
		{
			AudioSource[] sources = this.GetComponents<AudioSource>();

			foreach (AudioSource source in sources)
			{
				source.volume = newVolume;
			}
		}

        /// <summary>
        /// As a side effect, this sets _currentSceneMusic, or clears it when the scene has no
        /// entry.
        /// </summary>
        internal bool MusicStartsEarlyForScene(string sceneName)
        {
            if (_sceneMusicDict.TryGetValue(sceneName, out _currentSceneMusic)) 
			{
                return _currentSceneMusic.startEarly;
            } 
			else 
			{
				_currentSceneMusic = null;
				return false;
			}
        }

		/// <summary>
		/// Any positive StopMusicCounter forces a stop, whichever counter changed. Otherwise the
		/// current scene's music is checked again, and the clip only changes when the playing one
		/// is neither its body nor its intro, so an intro in progress is not cut off.
		/// </summary>
		public void NotifyCounterChanged(CounterData counter, int value)
		{
			if (counter == MuteMusicCounter)
			{
				if (value == 0)
				{
					// A value of zero fades back to the saved volume; any other value fades to
					// zero.
					StartCoroutine(FadeMusicVolume(0.5f, GameManager.instance._saveManager.Options.MusicVolume));
				}
				else
				{
					StartCoroutine(FadeMusicVolume(0.5f, 0f));
				}
			}

			if (StopMusicCounter.GetValue() > 0) 
			{
				StopMusic(true);
			} 
			else if (counter == StopMusicCounter && value == 0 && _currentSceneMusic == null) 
			{
				StartMusicForScene(SceneWrangler.instance.ActiveScene);
			}
			else if (_currentSceneMusic != null)
			{
				if (_currentSceneMusic.UsesScheduledMusic) {
					return;
				}

				AudioClip body = _currentSceneMusic.GetMusic();
                AudioClip intro = _currentSceneMusic.GetIntro();
				bool changeClip = true;
				if (body != null && _currentClip == body)
				{
					changeClip = false;
				}
				if (intro != null && _currentClip == intro)
				{
					changeClip = false;
				}
				if (changeClip) 
				{
					ChangeClip(body);
				}
			}
		}

		/// <summary>
		/// Without forceStop, the sources keep playing under the silence snapshot; with it, they
		/// are halted first.
		/// </summary>
		public void StopMusic(bool forceStop = false)
		{
			if (forceStop) {
				if (ActiveSources[_activeMixIndex].isPlaying) {
					ActiveSources[_activeMixIndex].Stop();
				}
				int alternateIndex = _activeMixIndex == 0 ? 1 : 0;
				if (ActiveSources[alternateIndex].isPlaying) {
					ActiveSources[alternateIndex].Stop();
				}
			}
			ChangeClip(null);
		}

		public void ResumeMusic()
		{
			// A pending transition scene takes precedence over the active scene.
			if (string.IsNullOrEmpty(SceneWrangler.instance.TransitionScene))
			{
				StartMusicForScene(SceneWrangler.instance.ActiveScene);
			}
			else
			{
				StartMusicForScene(SceneWrangler.instance.TransitionScene);
			}
		}

        /// <summary>
        /// Waits for the intro's length in scaled game time, then cuts to the body with no
        /// crossfade, unless music was stopped meanwhile.
        /// </summary>
        IEnumerator IntroToBodyCoroutine(AudioClip introClip, AudioClip loopBodyClip)
        {
            ChangeClip(introClip);
            yield return new WaitForSeconds(introClip.length);
            if (StopMusicCounter.GetValue() == 0) 
			{
                ChangeClip(loopBodyClip, 0f);
            }
            _introToBodyCoroutine = null;
        }

		/// <summary>
		/// Interpolates from the first source's volume toward the target. For example, with
		/// duration 0.5, after 0.25 s every source is halfway. Mathf.Lerp clamps the ratio, so the
		/// final frame lands on the target exactly.
		/// </summary>
		private IEnumerator FadeMusicVolume(float duration, float targetVolume)
		{
			AudioSource[] allSources = this.GetComponents<AudioSource>();
			if (allSources == null || allSources.Length == 0)
			{
				yield break;
			}
			float currentTime = 0f;
			float start = allSources[0].volume;
			for (int i = 0; i < allSources.Length; i++)
            {
                allSources[i].volume = GameManager.instance._saveManager.Options.MusicVolume;
            }
			while (currentTime < duration) {
				currentTime += Time.deltaTime;
				for (int i = 0; i < allSources.Length; i++)
				{
					allSources[i].volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
				}
				yield return null;
			}
		}
	}
}
