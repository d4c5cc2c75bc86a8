/*
 * Drives an AVPro media player, either for fullscreen cutscenes or for looping in-world movies,
 * and restores game state afterwards. Start finds the child media player and a fullscreen display
 * in the same scene, subscribes to player events, then autoplays or honours a Play call made
 * earlier. Play runs the start outcome, opens or rewinds the clip, stops music and SFX, and hides
 * the environment and HUD, recording in flags what it changed. The FinishedPlaying event or
 * StopVideo reaches OnVideoEnd, which uses those flags to undo only what Play did. FinishPlayback
 * then runs the final outcome and removes or hides the player.
 */
using AVProVideo = RenderHeads.Media.AVProVideo;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine;

namespace AdventureCore
{
    public class MoviePlayer : MonoBehaviour
    {
        [SerializeField] [Tooltip("If enabled, will automatically start playing this movie upon load.")]
        private bool _autoPlay = false;
        public bool AutoPlay { get { return _autoPlay; } }

        [SerializeField] [Tooltip("Mutes all audio sources under the SFX object")]
        private bool _muteSFX = true;
        public bool MuteSFX { get { return _muteSFX; } }

        /// <summary>
        /// In-world movies loop, leave hero actions and the HUD untouched, and skip the fullscreen
        /// display handling.
        /// </summary>
        [SerializeField] [Tooltip("If this is an \"in-world\" movie, e.g. a background animation or effect, enable this.")]
        private bool _inWorld = false;
        public bool inWorld { get { return _inWorld; } }

        [SerializeField] [Tooltip("If enabled, the movie will automatically loop.")]
        private bool _loop = false;
        public bool Loop { get { return _loop; } }


        [Tooltip("This outcome will play when the movie has started it's first playback.")]
        public OutcomeSequence StartOutcome;

        [Tooltip("This outcome will play when the movie is finished it's first playback.")]
        [SerializeField]
        public OutcomeSequence FinalOutcome;

        /// <summary>
        /// Used only by the fallback search in environmentRoot, when no object in the same scene
        /// carries the "Environment" tag.
        /// </summary>
        [Tooltip("Name on the object hierarchy to disable while playing the video.")]
        [SerializeField]
        private string _environmentRootName = "Environment";
        public bool CoverScreenWhileLoading = false;

        [Tooltip("Optionally enable or disable the music during playback")]
        public bool _stopMusic = true;

        /// <summary>
        /// When true, FinishPlayback leaves the media player bound to the fullscreen display, so
        /// its final frame stays on screen.
        /// </summary>
        [Tooltip("Freeze on last frame of video")]
        [SerializeField]
        private bool _pauseOnLastFrame = false;
        public bool PauseOnLastFrame { get { return _pauseOnLastFrame; } set { _pauseOnLastFrame = value; } }

        [Tooltip("Don't disable the environment before playing this video")]
        [SerializeField]
        private bool _dontDisableEnvironment = false;

        [Tooltip("Don't force the video to render on camera near plane")]
        [SerializeField]
        private bool _dontForceNearPlane = false;
        public bool DontForceNearPlane { get { return _dontForceNearPlane; } }

        [Tooltip("Don't unhide the HUD after video plays")]
        [SerializeField]
        private bool _dontShowHUDOnEnd = false;

        /// <summary>
        /// When true, FinishPlayback destroys the media player's GameObject instead of deactivating
        /// it.
        /// </summary>
        [Tooltip("Remove player object from scene on completion")]
        [SerializeField]
        private bool _deletePlayerOnFinish = true;

        [SerializeField]
        public string _videoClipPath;

        /// <summary>
        /// Invoked last in OnVideoEnd, after FinishPlayback has started the final outcome.
        /// </summary>
        [HideInInspector]
        public System.Action OnVideoFinished;

        public AudioSource LinuxAudioSource;

        Coroutine _movieGuardCoroutine;

        /// <summary>
        /// Resolves lazily and caches the result in _environmentRoot. While nothing has been found,
        /// each access searches again, and a null result makes Play and OnVideoEnd leave the
        /// environment alone.
        /// </summary>
        private GameObject environmentRoot
        {
            get
            {
                if (!_environmentRoot)
                {
                    //grab our environment for the scene we're on instead of just finding the object
                    // in case we are dealing with multiple active scenes
                    foreach (GameObject go in GameObject.FindGameObjectsWithTag("Environment"))
                    {
                        if (go.scene == this.gameObject.scene)
                        {
                            _environmentRoot = go;
                            break;
                        }
                    }
                    //kind of a HACK: if we didn't find the environment by tag, try a more hacky way by grabbing
                    //the 'Environment' object and finding the child named _environmentRootName
                    if (!_environmentRoot)
                    {
                        GameObject environment = GameObject.Find("Environment");
                        if (environment)
                        {
                            // The loop has no break, so if several children share the name, the
                            // last one is kept.
                            for (int i = 0; i < environment.transform.childCount; ++i)
                            {
                                Transform childOfEnvironment = environment.transform.GetChild(i);
                                if (childOfEnvironment.gameObject.name == _environmentRootName)
                                {
                                    _environmentRoot = childOfEnvironment.gameObject;
                                }
                            }
                        }
                    }
                }
                return _environmentRoot;
            }
        }
        [SerializeField] [HideInInspector]
        GameObject _environmentRoot;

        /// <summary>
        /// Reports false rather than throwing while the media player or its control interface is
        /// missing.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (_videoPlayer == null || _videoPlayer.Control == null)
                    return false;

                return _videoPlayer.Control.IsPlaying();
            }
        }
        
        private AVProVideo.MediaPlayer _videoPlayer;
        private AVProVideo.DisplayUGUI _fullscreenDisplay;

        /// <summary>
        /// Set by OnVideoEnd so its cleanup runs once per playback, even if both StopVideo and the
        /// FinishedPlaying event reach it. Play clears it.
        /// </summary>
        bool stopped;
        bool disabledEnvironment;

        /// <summary>
        /// These flags record what Play itself changed, so ending playback restores only those
        /// things and leaves music or HUD state set by others alone.
        /// </summary>
        bool _musicStopped = false;
        bool _hudHidden = false;

        bool _initialized = false;
        /// <summary>
        /// Set when the clip path changes, which forces the next fullscreen Play to reopen the file
        /// rather than rewind the one already opened.
        /// </summary>
        bool _newVideoClipPath = false;

        /// <summary>
        /// Records a Play call that arrived before initialization. CheckAutoplay honours it once
        /// InitMoviePlayer has run.
        /// </summary>
        bool _playRequested = false;

        bool _playAfterPrepareNeeded = false;
        /// <summary>
        /// True while the fullscreen display has been turned black to hide stale frames.
        /// FirstFrameReady restores the colour, and FinishPlayback clears the flag.
        /// </summary>
        bool _defaultDisplayChanged = false;

        CounterData _resetCounterOnComplete;

        /// <summary>
        /// Holds the objects deactivated by DisableSFX, so EnableSFX reactivates exactly those.
        /// </summary>
        GameObject[] disabledSFX;

        // Use this for initialization
        void Start()
        {
            InitMoviePlayer();
        }

        void OnEnable()
        {
            // Re-enabling after initialization re-runs the autoplay check. An autoplay movie
            // starts again each time the object is enabled, and a non-autoplay one deactivates its
            // media player object.
            if (_initialized)
            {
                CheckAutoplay();
            }
        }

        void InitMoviePlayer()
        {
            // This guard keeps repeated calls from adding a second event listener.
            if (_initialized)
                return;

            _videoPlayer = GetComponentInChildren<RenderHeads.Media.AVProVideo.MediaPlayer>();
            if (_videoPlayer == null)
                Debug.LogError("No media player child found for MoviePlayer!");

            GameObject[] fullScreenTargets = GameObject.FindGameObjectsWithTag("AVProFullscreen");
            // Only the first tagged target in this object's scene is used. If none matches,
            // _fullscreenDisplay stays null and the display binding steps in Play and
            // FinishPlayback are skipped.
            if (fullScreenTargets != null && fullScreenTargets.Length > 0)
            {
                foreach (GameObject go in fullScreenTargets)
                {
                    if (go.scene == this.gameObject.scene)
                    {
                        _fullscreenDisplay = go.GetComponentInChildren<RenderHeads.Media.AVProVideo.DisplayUGUI>();
                        break;
                    }
                }
            }

            // FinishedPlaying and FirstFrameReady arrive through this listener, which is how
            // OnVideoEnd and the display recolouring get triggered.
            _videoPlayer.Events.AddListener(OnAVProEvent);

            _initialized = true;

            // Initialization is marked complete before this call because Play returns early while
            // _initialized is false.
            CheckAutoplay();
        }

        public void SetVideoClipPath(string aPath)
        {
            //this fixes an issue with a lot of the movie/dust pile usage, where the same video
            // is played on the same movie player and thus the media player doesn't need to re-open
            // the video when it's already opened
            if (_videoClipPath != aPath)
            {
                _videoClipPath = aPath;
                _newVideoClipPath = true;
            }
        }

        public void Play(CounterData resetCounterOnComplete)
        {
            // The counter is reset once in FinishPlayback and then cleared, so it applies only to
            // this playback.
            _resetCounterOnComplete = resetCounterOnComplete;
            Play();
        }

        void OnAVProEvent(RenderHeads.Media.AVProVideo.MediaPlayer mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType eventType, RenderHeads.Media.AVProVideo.ErrorCode errorCode)
        {
            switch (eventType)
            {
                case AVProVideo.MediaPlayerEvent.EventType.Started:
                    break;
                case AVProVideo.MediaPlayerEvent.EventType.FirstFrameReady:
                    if (_defaultDisplayChanged)
                    {
                        // Undoes the black cover set in Play once the new video's first frame is
                        // ready.
                        _fullscreenDisplay.color = Color.white;
                    }
                    break;
                case AVProVideo.MediaPlayerEvent.EventType.FinishedPlaying:
                    OnVideoEnd();
                    break;
                default:
                    break;
            }
        }

        public void Play ()
        {
            // Before Start has run, the media player is not yet known, so the request is stored
            // and CheckAutoplay replays it.
            if (!_initialized)
            {
                _playRequested = true;
                return;
            }
            _playRequested = false;

            stopped = false;

            // The in-world branch opens the file from the StreamingAssets folder on every call,
            // with looping forced on in both the component setting and the active control.
            if (inWorld)
            {
                StartOutcome.RunSequence();

                if (_videoPlayer == null)
                {
                    Debug.LogError("No video player component found!");
                }
                else
                {
                    _videoPlayer.m_Loop = true;
                    if (_videoPlayer.Control != null)
                    {
                        _videoPlayer.Control.SetLooping(true);
                    }

                    _videoPlayer.OpenVideoFromFile(AVProVideo.MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, _videoClipPath, true);
                }
            }
            else // NOT IN WORLD
            {
                // The cursor is hidden and hero actions are paused before the start outcome runs,
                // so the outcome runs while heroes are already paused.
                Cursor.instance.visible = false;

                GameManager.instance.PauseALLHeroActions();

                StartOutcome.RunSequence();

                // The follow camera is switched off by message, and OnVideoEnd sends TurnOn to
                // restore it.
                FollowCamera.Instance.SendMessage("TurnOff");

                // this could be part of an overlay canvas in the scene! (probably)
                _videoPlayer.gameObject.SetActive(true);

                if (_videoPlayer != null)
                {
                    if (_videoPlayer.Control != null && _videoPlayer.Control.IsPlaying())
                    {
                        // A movie that is still playing is stopped before it is rewound or
                        // reopened.
                        _videoPlayer.Stop();
                    }

                    // this is important to render wide-screen video
                    if (!_dontForceNearPlane && _fullscreenDisplay)
                    {
                        _fullscreenDisplay.CurrentMediaPlayer = _videoPlayer;

                        //our video player might still be displaying a (potentially old) frame while the video is
                        //  loading: if its the same video and we're getting a quick replay, that won't be an issue
                        //  but if its a new video or newly loading, this could be an issue
                        //we fix this by setting the display color to black and updating it later, then removing
                        //  the black after the first frame loads
                        //this only does something if the entire display is covered by the video
                        if (CoverScreenWhileLoading && _fullscreenDisplay._noDefaultDisplay)
                        {
                            _fullscreenDisplay._noDefaultDisplay = false;
                            _fullscreenDisplay.color = Color.black;

                            _defaultDisplayChanged = true;
                        }
                    }

                    // Reopens the file when nothing is open yet or the path has changed. Otherwise
                    // the loaded clip is rewound and replayed, which skips loading.
                    if (!_videoPlayer.VideoOpened || _newVideoClipPath)
                    {
                        _videoPlayer.OpenVideoFromFile(AVProVideo.MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, _videoClipPath, true);
                        _newVideoClipPath = false;
                    }
                    else
                    {
                        _videoPlayer.Rewind(true);
                        _videoPlayer.Play();
                    }
                }
            }

            if (_stopMusic)
            {
                // The counter is incremented only when it is zero, and _musicStopped records that
                // this player did it, so only this player decrements it later. Example: if another
                // system already holds the counter at 1, this player leaves it at 1 and never
                // decrements it.
                if (GameManager.instance.MusicManager.StopMusicCounter.GetValue() == 0)
                {
                    GameManager.instance.MusicManager.StopMusicCounter.Increment();
                    _musicStopped = true;
                }

                // SFX are disabled whenever _stopMusic is set, even when the music counter was
                // already held by someone else.
                DisableSFX();
            }

            // disabledEnvironment records the change, so OnVideoEnd reactivates the environment
            // only if this player hid it.
            if (environmentRoot && !_dontDisableEnvironment)
            {
                environmentRoot.SetActive(false);
                disabledEnvironment = true;
            }

            // always hide the HUD when playing a video that isn't in-world
            if (!inWorld && !GameManager.instance.Hud.IsHidden)
            {
                GameManager.instance.Hud.HideHUDComplete();
                _hudHidden = true;
            }
        }

        public void StopVideo()
        {
            // Calling OnVideoEnd right after Stop runs the cleanup without waiting for a
            // FinishedPlaying event, and the stopped flag makes any later event return early.
            if (_videoPlayer)
            {
                _videoPlayer.Stop();
                OnVideoEnd();
            }
        }

        public void OnLinuxPlayerEnd (UnityEngine.Video.VideoPlayer vp)
        {
            OnVideoEnd();
        }
            
        public void OnVideoEnd ()
        {   
            // Returns early if cleanup has already run for this playback.
            if (stopped)
                return;
            
            stopped = true;

            FollowCamera.Instance.SendMessage("TurnOn");

            if (disabledEnvironment && environmentRoot)
            {
                environmentRoot.SetActive (true);
            }

            // The HUD is shown again only if this player hid it and showing it is not suppressed.
            if (_hudHidden && !_dontShowHUDOnEnd)
            {
                GameManager.instance.Hud.ShowHUD();
            }

            if (!_dontShowHUDOnEnd)
            {
                Cursor.instance.visible = true;
            }

            // FinishPlayback runs before OnVideoFinished, so listeners see the counter reset, hero
            // actions restored and the final outcome started.
            FinishPlayback();
            
            if (_musicStopped)
            {
                EnableSFX();
                GameManager.instance.MusicManager.ResumeMusic();
                _musicStopped = false;
            }

            if (OnVideoFinished != null)
                OnVideoFinished();
        }

        public void FinishPlayback ()
        {
            // Tests the counter through Unity's object boolean, so a destroyed reference counts as
            // absent.
            if (_resetCounterOnComplete)
            {
                GameManager.instance._dynamicDataManager.CounterManager.ResetCounter(_resetCounterOnComplete);
                _resetCounterOnComplete = null;
            }

            if (!inWorld)
            {
                if (!_dontShowHUDOnEnd)
                {
                    Cursor.instance.visible = true;
                }

                // Pairs with PauseALLHeroActions in the fullscreen branch of Play.
                GameManager.instance.UnPauseHeroActions();

                if (_defaultDisplayChanged)
                {
                    _defaultDisplayChanged = false;
                    // Restores the display's default behaviour, which Play switched off for the
                    // black cover.
                    _fullscreenDisplay._noDefaultDisplay = true;
                }
            }

            if (_stopMusic)
            {
                EnableSFX();
            }

            if (_musicStopped)
            {
                // Pairs with the increment in Play, so only the player that raised the counter
                // lowers it.
                GameManager.instance.MusicManager.StopMusicCounter.Decrement();
                _musicStopped = false;
            }

            if (!_pauseOnLastFrame && _fullscreenDisplay)
            {
                _fullscreenDisplay.CurrentMediaPlayer = null;
            }

            FinalOutcome.RunSequence();
            // Destroying returns immediately, so the deactivation below applies only when the
            // player object is kept.
            if (_deletePlayerOnFinish)
            {
                Destroy(_videoPlayer.gameObject);
                return;
            }

            if (!inWorld)
            {
                // In-world players stay active after finishing.
                _videoPlayer.gameObject.SetActive(false);
            }
        }

        void CheckAutoplay()
        {
            // _playRequested covers a Play call made before initialization, even when AutoPlay is
            // off.
            if (AutoPlay || _playRequested)
            {
                // This muting is separate from DisableSFX: it mutes every AudioSource under the
                // object named "SFX", and EnableSFX unmutes them when MuteSFX is set.
                if (MuteSFX)
                {
                    GameObject sfxRoot = GameObject.Find("SFX");
                    if (sfxRoot)
                    {
                        AudioSource[] sfxSources = sfxRoot.GetComponentsInChildren<AudioSource>();
                        foreach (AudioSource source in sfxSources)
                            source.mute = true;
                    }

                    GameManager.instance.AmbientAudioManager.PauseAmbientAudio();
                }

                Play();
            }
            else
            {
                // counts on the player component (e.g. Movieclip) to have the video source already assigned
                // otherwise we can't play it!
                _videoPlayer.gameObject.SetActive(false);
            }
        }

        void DisableSFX()
        {
            List<GameObject> disabledObjectsList= new List<GameObject>();

            // Only tagged objects that carry an AudioSource are deactivated. Objects already
            // inactive are not returned by FindGameObjectsWithTag, so they are never reactivated
            // later.
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("SFX"))
            {
                if (go.GetComponent<AudioSource>())
                {
                    go.SetActive(false);
                    disabledObjectsList.Add(go);
                }
            }

            disabledSFX = disabledObjectsList.ToArray();

            GameManager.instance.AmbientAudioManager.PauseAmbientAudio();

            GameManager.instance.AudioSourceManager.MuteSFX();
        }

        void EnableSFX()
        {
            if (disabledSFX != null)
            {
                foreach (GameObject go in disabledSFX)
                {
                    // Unity's null check also skips objects destroyed while the movie played.
                    if (go != null)
                        go.SetActive(true);
                }

                // Clearing the array means a second EnableSFX call reactivates nothing.
                disabledSFX = null;
            }

            if (MuteSFX)
            {
                GameObject sfxRoot = GameObject.Find("SFX");
                if (sfxRoot)
                {
                    AudioSource[] sfxSources = sfxRoot.GetComponentsInChildren<AudioSource>();
                    foreach (AudioSource source in sfxSources)
                    {
                        if (source)
                            source.mute = false;
                    }
                }
            }

            // Ambient audio and the audio source manager are restored on every call, matching the
            // pause and mute done in DisableSFX.
            GameManager.instance.AmbientAudioManager.ContinueAmbientAudio();

            GameManager.instance.AudioSourceManager.UnmuteSFX();
        }
    }
}
