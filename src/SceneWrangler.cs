/*
 * Runs scene changes and full-screen fades, exposed to other code through the static instance set
 * in Awake. ChangeScene loads the target scene additively and resets the camera, HUD, music and
 * cursor state. It then unloads the previous scene, makes the new one Unity's active scene and
 * fades in through Fade. Fades animate the _fader graphic's alpha from coroutines, and the
 * _activeFadeCoroutine and _pendingFadeCoroutine slots make a requested fade wait until the
 * running one frees the active slot. Other code polls IsSceneChangeInProgress, IsFadeInProgress
 * and IsNewSceneReady, or subscribes to OnSceneUnload and OnSceneLoad, to time its work around a
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PostProcess;
using DG.Tweening;

namespace AdventureCore
{
    public class SceneWrangler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last SceneWrangler to wake is the one other code reaches.
        /// </summary>
        public static SceneWrangler instance;

        [SerializeField] private Graphic _fader;
        [SerializeField] private float _fadeInDuration = 0.5f;
        [SerializeField] private float _fadeOutDuration = 0.5f;
        [SerializeField] private MusicManager _musicManager;
        /// <summary>
        /// Loaded additively by Awake when play starts in the scene named "Global Module".
        /// </summary>
        [SerializeField] private string _startScene = "Splashes";
        public Hud Hud;

        /// <summary>
        /// Invoked with the new scene's name after an end-of-frame wait, once it is Unity's active
        /// scene and before the fade-in starts.
        /// </summary>
        [HideInInspector] public System.Action<string> OnSceneLoad;
        /// <summary>
        /// Invoked with the outgoing scene's name at the start of a change, while that scene is
        /// still fully loaded.
        /// </summary>
        public System.Action<string> OnSceneUnload;

        private string _lastScene;
        private string _activeScene;
        /// <summary>
        /// Target of an in-flight scene change, null outside one; ChangeScene drops requests that
        /// match it.
        /// </summary>
        private string _transitionScene;
        private bool _transitioningScene;
        [HideInInspector] public bool DebugNewGameInit;
        /// <summary>
        /// One-shot flag: when set before a scene change, the new scene skips both the fade-in and
        /// the autosave, and the change resets it at the end.
        /// </summary>
        [HideInInspector] public bool OverrideNewSceneFadeIn;
        /// <summary>
        /// Starts true so the first scene counts as ready; false from the start of a scene change
        /// until Fade is called or the no-fade branch finishes.
        /// </summary>
        private bool _newSceneReady = true;
        /// <summary>
        /// Set by ChangeScene and by RunScreenTransition, and cleared only at the end of the
        /// scene-change coroutine.
        /// </summary>
        private bool _sceneFadeAndChangeInProgess;

        // hold on to these coroutines to ensure that fade overlapoing is not possible
        // Note: a current fade coroutine being defined doesn't mean a fade is currently running
        // However, if *both* are defined, one fade is running and another
        // has been requested, so the requester must wait until the current fade is done.
        // Since the only fades aren't at all time sensitive, that should not matter.
        private Coroutine _activeFadeCoroutine;
        private Coroutine _pendingFadeCoroutine;

        #region Properties
        public string LastScene { get { return _lastScene; } }
        public string ActiveScene { get { return _activeScene; } }
        public string TransitionScene { get { return _transitionScene; } }
        public bool isTransitioning { get { return _transitioningScene; } }
        public bool IsNewSceneReady { get { return _newSceneReady; } }

        #endregion

        #region Public API
        public bool IsSceneChangeInProgress()
        {
            return _sceneFadeAndChangeInProgess;
        }

        /// <summary>
        /// The pending reference moves into the active slot when its coroutine starts animating,
        /// and the active one is cleared when a fade ends, so this covers both running and queued
        /// fades.
        /// </summary>
        public bool IsFadeInProgress()
        {
            if (_activeFadeCoroutine != null)
                return true;

            if (_pendingFadeCoroutine != null)
                return true;

            return false;
        }

        // return 0 if the fade isn't enabled
        public float GetCurrentFadeAlpha()
        {
            // After a FadeIn the renderer alpha is left at the last lerp step, just above zero,
            // and the graphic is only deactivated, so this active check is what reports 0.
            if (!_fader.gameObject.activeInHierarchy)
                return 0.0f;

            return _fader.canvasRenderer.GetAlpha();
        }

        public void DebugSetFadeAlpha(float newAlpha)
        {
            // Activating the fader here, even at alpha 0, makes a later FadeIn visible and sends
            // ChangeScene down its fade-in branch.
            _fader.canvasRenderer.SetAlpha(newAlpha);
            _fader.gameObject.SetActive(true);
        }

        #endregion
        protected void Awake()
        {
            instance = this;

            _activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            // The unqualified SceneManager is the game's own type, not Unity's, which is always
            // written fully qualified here; the HUD shows only when such an instance exists.
            Hud.gameObject.SetActive(SceneManager.instance != null);

            if (_activeScene == "Global Module")
            {
                _activeScene = _startScene;
                // Additive, so this component's scene stays loaded. The name is recorded as active
                // at once, while Unity's active scene stays the current one.
                UnityEngine.SceneManagement.SceneManager.LoadScene(_startScene, LoadSceneMode.Additive);
            }
        }

        private void ClearCursorState()
        {
            // Runs at the end of every scene change so no selected item or special cursor carries
            // into the new scene.
            GameManager.instance.CursorSystem.CursorState = Cursor.State.Default;
            GameManager.instance.CursorSystem.ItemSelected = false;
            if (SceneManager.instance)
            {
                SceneManager.instance.ResetHighlightCursor();
            }
        }

        /// <summary>
        /// Starts a fade with an explicit duration and no callback or HUD side effects. If a fade
        /// is running, the new coroutine starts now but waits for the active slot. A third request
        /// while one is already pending logs an error and replaces the pending reference.
        /// </summary>
        public void TriggerFade(FadeType fadeType, float fadeDuration)
        {
            // ensure that only one fade coroutine runs at a time
            if (_activeFadeCoroutine != null)
            {
                if (_pendingFadeCoroutine != null)
                {
                    Debug.LogError("Pending fade already exists!");
                }

                _pendingFadeCoroutine = StartCoroutine(RunSimpleFade(fadeType, fadeDuration));
            }
            else
            {
                _activeFadeCoroutine = StartCoroutine(RunSimpleFade(fadeType, fadeDuration));
            }
        }

        /// <summary>
        /// Uses the same queueing as TriggerFade, but with the configured durations and a
        /// completion callback. Everything after the StartCoroutine calls runs at the call, not
        /// when the fade ends: the testimony ends, the court HUD hides, the HUD enters Explore, and
        /// on FadeIn the followers unlock, the arrival sequence starts and the scene is marked
        /// ready.
        /// </summary>
        public void Fade(FadeType _fadeType, Action OnComplete)
        {
            // ensure that only one fade coroutine runs at a time
            if (_activeFadeCoroutine != null)
            {
                if (_pendingFadeCoroutine != null)
                {
                    Debug.LogError("Pending fade already exists!");
                }

                _pendingFadeCoroutine = StartCoroutine(RunScreenTransition(_fadeType, OnComplete));
            }
            else
            {
                _activeFadeCoroutine = StartCoroutine(RunScreenTransition(_fadeType, OnComplete));
            }

            if (SceneManager.instance != null && SceneManager.instance.TrialManager != null)
            {
                SceneManager.instance.TrialManager.EndTestimonySequence();
            }
            GameManager.instance.Hud.HideAllCourtHUD();
            GameManager.instance.Hud.DeactivateChittr();
            GameManager.instance.Hud.ChangeState(HudState.Explore);

            if (SceneManager.instance != null && _fadeType == FadeType.FadeIn)
            {
                SceneManager.instance.CurrentParty.UnlockFollowerMovement();
                SceneManager.instance.RunArrivalSequence();
            }

            _newSceneReady = true;
        }

        private IEnumerator RunSimpleFade(FadeType fadeType, float fadeDuration)
        {
            bool hadToWait = false;
            // A coroutine started while another holds the active slot enters this loop at once, so
            // hadToWait tells it that it is the pending one and must move itself into the active
            // slot.
            while (_activeFadeCoroutine != null)
            {
                hadToWait = true;
                yield return null;
            }

            if (hadToWait)
            {
                _activeFadeCoroutine = _pendingFadeCoroutine;
                _pendingFadeCoroutine = null;
            }

            float lerpValue = 0f;

            switch (fadeType)
            {
                case FadeType.FadeOut:
                    _fader.gameObject.SetActive(true);
                    // Lerp from 0 to 1 equals timer. For example, a 0.5 s fade at 60 fps steps
                    // about 0.033 per frame, about 30 frames in all. Even at duration 0 the loop
                    // yields once.
                    for (float timer = 0.0f; timer < 1.0f; timer += Time.deltaTime / fadeDuration)
                    {
                        lerpValue = Mathf.Lerp(0f, 1f, timer);
                        _fader.canvasRenderer.SetAlpha(lerpValue);
                        yield return null;
                    }
                    // The loop exits with its last alpha below 1, so this pins the screen fully
                    // black.
                    _fader.canvasRenderer.SetAlpha(1f);
                    break;

                case FadeType.FadeIn:
                    // FadeIn does not activate the fader, so it is only visible if an earlier
                    // FadeOut or DebugSetFadeAlpha left it active.
                    for (float timer = 0.0f; timer < 1.0f; timer += Time.deltaTime / fadeDuration)
                    {
                        lerpValue = Mathf.Lerp(1f, 0f, timer);
                        _fader.canvasRenderer.SetAlpha(lerpValue);
                        yield return null;
                    }
                    _fader.gameObject.SetActive(false);
                    break;

                // A half blink, then the fader clears after 0.1 s, a full blink follows 0.5 s
                // later, and a 1 s hold ends it, about 1.6 s before the slot is freed.
                case FadeType.WakeUp:
                    BlinkEffect postProcessing = GameManager.instance.MainCamera.GetComponent<BlinkEffect>();
                    postProcessing.HalfBlink();
                    yield return new WaitForSeconds(0.1f);
                    _fader.canvasRenderer.SetAlpha(0f);
                    _fader.gameObject.SetActive(false);
                    yield return new WaitForSeconds(0.5f);
                    postProcessing.Blink();
                    yield return new WaitForSeconds(1f);
                    break;
            }
            // Frees the slot that a waiting coroutine is polling, so that coroutine takes over
            // within a frame.
            _activeFadeCoroutine = null;
        }

        // FadeType.FadeOut -> Fade to black
        // FadeType.FadeIn -> Fade from black
        private IEnumerator RunScreenTransition(FadeType _fadeType, Action _OnComplete)
        {
            // Set before the wait, so a queued fade already counts as a scene change in progress.
            _sceneFadeAndChangeInProgess = true;

            if (SceneManager.instance != null && SceneManager.instance.CurrentHero != null)
            {
                // Paused before the wait, so the hero stops even while this fade is still queued.
                SceneManager.instance.CurrentHero.PauseMovement();
            }

            bool hadToWait = false;
            while (_activeFadeCoroutine != null)
            {
                hadToWait = true;
                yield return null;
            }

            if (hadToWait)
            {
                _activeFadeCoroutine = _pendingFadeCoroutine;
                _pendingFadeCoroutine = null;
            }

            float lerpValue = 0f;

            switch (_fadeType)
            {
                case FadeType.FadeOut:
                    _fader.gameObject.SetActive(true);
                    for (float timer = 0.0f; timer < 1.0f; timer += Time.deltaTime / _fadeOutDuration)
                    {
                        lerpValue = Mathf.Lerp(0f, 1f, timer);
                        _fader.canvasRenderer.SetAlpha(lerpValue);
                        yield return null;
                    }
                    _fader.canvasRenderer.SetAlpha(1f);
                    break;

                case FadeType.FadeIn:
                    for (float timer = 0.0f; timer < 1.0f; timer += Time.deltaTime / _fadeInDuration)
                    {
                        lerpValue = Mathf.Lerp(1f, 0f, timer);
                        _fader.canvasRenderer.SetAlpha(lerpValue);
                        yield return null;
                    }
                    _fader.gameObject.SetActive(false);
                    break;

                // A blink with the fader cleared at once, then a second blink 0.2 s later and a 1
                // s hold.
                case FadeType.WakeUp:
                    BlinkEffect postProcessing = GameManager.instance.MainCamera.GetComponent<BlinkEffect>();
                    postProcessing.Blink();
                    _fader.canvasRenderer.SetAlpha(0f);
                    _fader.gameObject.SetActive(false);
                    yield return new WaitForSeconds(0.2f);
                    postProcessing.Blink();
                    yield return new WaitForSeconds(1f);
                    break;
            }

            if (_OnComplete != null)
            {
                // The callback runs before the active slot is freed, so IsFadeInProgress still
                // returns true inside it.
                _OnComplete();
            }

            _activeFadeCoroutine = null;
        }

        public void ChangeScene(string _scene, bool _force)
        {
            // A request matching the in-flight target is dropped. A request for the current scene
            // proceeds only with _force.
            if (_scene == TransitionScene)
            {
                Debug.LogWarning("Duplicate scene change requested!  Ignoring request!");
                return;
            }

            if (_scene != _activeScene || _force)
            {
                _sceneFadeAndChangeInProgess = true;
                // Calls the private one-argument coroutine overload. The flag above is set first,
                // so callers see the change as in progress immediately.
                StartCoroutine(ChangeScene(_scene));
            }
        }

        // First load the new scene asynchronously as an additive scene
        // Then unload the current scene
        private IEnumerator ChangeScene(string scene)
        {
            // Old and target names are recorded before any yield, so the properties reflect the
            // change for its whole duration.
            _newSceneReady = false;
            _lastScene = _activeScene;
            _transitionScene = scene;
            _transitioningScene = true;

            bool lastScenePresent = !string.IsNullOrEmpty(_lastScene);

            StopAllVideo();
            GameManager.instance.StopAllActiveSequences();

            if (lastScenePresent && OnSceneUnload != null)
                OnSceneUnload(_lastScene);

            // Load new scene asynchronously
            AsyncOperation loadOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            // Holding activation keeps the new scene's objects asleep while the outgoing scene is
            // cleaned up below, so SceneManager.instance there cannot yet belong to the new scene.
            loadOp.allowSceneActivation = false;

            // enqueue new music for the new scene
            if (!_musicManager.MusicStartsEarlyForScene(scene))
            {
                _musicManager.StartMusicForScene(scene);
            }

            FollowCamera.Instance.EndZoom(0);

            // reset any runtime changes in SceneManager
            if (SceneManager.instance != null)
            {
                SceneManager.instance.ClearOverrideExtents();

                if (SceneManager.instance.SetOrthoSize)
                {
                    FollowCamera.Instance.SetOrthoSize(SceneManager.instance.OrthoSize);
                }
                else
                {
                    // Fallback orthographic size when the outgoing SceneManager doesn't set its
                    // own.
                    FollowCamera.Instance.SetOrthoSize(5.4f);
                }

                // do any additional onQueue for specific scenes
                SceneManager.instance.Cleanup();
            }

            // reset camera offsets
            GameManager.instance.Hud.SetConvoZoomOffset(Vector3.zero);

            // Allow more time for the new scene to load if new scene done early
            loadOp.allowSceneActivation = true;
            // Wait for scene to load asynchronously
            yield return loadOp;

            // The active name changes and the duplicate guard clears only once loading has
            // completed.
            _activeScene = scene;

            _transitionScene = null;

            AsyncOperation unloadOp = null;

            // Unload old scene asynchronously.  Will destroy all objects in the scene.
            if (lastScenePresent)
            {
                unloadOp = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_lastScene);
            }

            if (unloadOp != null)
                yield return unloadOp;

            // Clean up leaked objects
            yield return Resources.UnloadUnusedAssets();

            // resume music
            _musicManager.ResumeMusic();

            _transitioningScene = false;

            // Re-evaluated now that the new scene's objects are awake.
            Hud.gameObject.SetActive(SceneManager.instance != null);

            Hud.SetPotraitClickyHighlightActive(false);

            //set the new active scene
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene));

            Hud.DestroyConvoOnSceneChange();

            ClearCursorState();

            // Get a frame to establish any GameState before firing the load event
            yield return new WaitForEndOfFrame();

            // Listeners get the new scene only after the end-of-frame wait, with it already set as
            // Unity's active scene.
            if (OnSceneLoad != null)
                OnSceneLoad(scene);

            // Fade in Animation
            if (_fader.isActiveAndEnabled && !OverrideNewSceneFadeIn)
            {
                // The fader is active only if the screen was faded out beforehand. Fade(FadeIn)
                // unlocks followers, starts the arrival sequence and marks the scene ready, the
                // same work the else branch does.
                Fade(FadeType.FadeIn, null);
            }
            else
            {
                if (SceneManager.instance != null)
                {
                    SceneManager.instance.CurrentParty.UnlockFollowerMovement();
                    SceneManager.instance.RunArrivalSequence();
                }
                _newSceneReady = true;
            }

            if (GameManager.instance._saveManager.IsAutosaveTimerRunning() &&
               SceneManager.instance != null &&
               !SceneManager.instance.BlockSaving &&
               !OverrideNewSceneFadeIn)
            {
                // Autosaves only while the save timer runs, in a scene whose SceneManager doesn't
                // block saving, and when the fade-in wasn't overridden.
                GameManager.instance._saveManager.DoAutosave(GameManager.instance._dynamicDataManager);
            }

            OverrideNewSceneFadeIn = false;
            GameManager.instance.Hud.disablePauseMenu = false;

            // The fade-in queued above sets this flag as its coroutine begins, so clearing it here
            // makes the change read as finished while the fade-in is still running.
            _sceneFadeAndChangeInProgess = false;
        }

        private void StopAllVideo()
        {
            // FindObjectOfType returns at most one active MoviePlayer, so only that one is checked
            // and stopped.
            MoviePlayer activeVideo = FindObjectOfType<MoviePlayer>();
            if (activeVideo && activeVideo.IsPlaying)
            {
                activeVideo.StopVideo();
            }
        }
    }
}
