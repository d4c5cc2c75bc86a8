/*
 * Acts as the scene-level hub that ties save data, static and dynamic game data, the HUD, cameras
 * and audio managers together, and exposes them through the static instance. Awake builds the
 * dynamic data from the static catalog, loads options, applies video settings and groups the
 * inspector-assigned counter outcomes by counter. Start then initializes NPCs and applies volumes.
 * Gameplay calls go through here: adding abilities, devices or items updates dynamic data,
 * refreshes the matching HUD panel and plays a sound, and counter changes run matching outcome
 * sequences before notifying the music manager. Loading an episode-one game runs NewGameInit, then
 * applies the loaded values, then NewGameLoad, which fades to the party leader's scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

namespace AdventureCore
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awakened GameManager is the one other code
        /// reaches through GameManager.instance.
        /// </summary>
        public static GameManager instance;
        public SaveManager _saveManager;
        public StaticDataManager _staticDataManager;
        public DynamicDataManager _dynamicDataManager;
        /// <summary>
        /// Authored in the inspector; Awake regroups these by counter into
        /// _counterChangeOutcomeDict, and OnCounterChanged reads only the dictionary.
        /// </summary>
        [SerializeField] CounterChangeOutcome[] _globalCounterChangeOutcomes;

        [SerializeField] private Hud _hud;
        /// <summary>
        /// Found once in Awake with FindObjectOfType, so it stays null if no Cursor exists in the
        /// scene at that moment.
        /// </summary>
        private Cursor _cursorSystem;

        [SerializeField] private Camera _mainCamera;
        [SerializeField] public ZoomCamera CloseupCamera;
        [SerializeField] private Camera _uiCamera;
        [SerializeField] private MusicManager _musicManager;
        [SerializeField] private AudioSourceManager _audioSourceManager;
        [SerializeField] private AmbientAudioManager _AmbientAudioManager;
        [SerializeField] private FootstepSFXData _footstepSFXManager;

        /// <summary>
        /// Each list keeps the inspector order of its outcomes, and the same outcome listed twice
        /// is kept twice.
        /// </summary>
        Dictionary<CounterData, List<CounterChangeOutcome>> _counterChangeOutcomeDict = new Dictionary<CounterData, List<CounterChangeOutcome>>();

        public NPCManager NPCManager;
        public SceneManager CurrentSceneManager { get; set; }
        public Hud Hud { get { return _hud; } }
        public Cursor CursorSystem { get { return _cursorSystem; } }
        public Camera MainCamera { get { return _mainCamera; } }
        public Camera UICamera { get { return _uiCamera; } }
        public MusicManager MusicManager { get { return _musicManager; } }
        public AudioSourceManager AudioSourceManager { get { return _audioSourceManager; } }
        public AmbientAudioManager AmbientAudioManager { get { return _AmbientAudioManager; } }

        public FootstepSFXData FootstepSFXManager { get { return _footstepSFXManager; } }

        /// <summary>
        /// Filled and emptied through AddActiveOutcomeSequence and RemoveActiveOutcomeSequence so
        /// that StopAllActiveSequences can force-stop whatever is running.
        /// </summary>
        private List<OutcomeSequence> _runningSequences = new List<OutcomeSequence>();

        /// <summary>
        /// One-shot flag: NewGameLoad sends the game to "SceneLoadModule" instead of the leader's
        /// scene and then clears it.
        /// </summary>
        [HideInInspector] public bool ForceLoadSceneLoadModule;

        void Awake()
        {

            // Set before any other step so that methods such as NewGameLoad, AddAbilities and
            // PauseAllHeroeActions, which go through instance, reach this object.
            instance = this;

            // NewGameInit repeats this call, so the dynamic data is rebuilt from the same catalog
            // when a new game starts.
            _dynamicDataManager.Initialize(_staticDataManager.DataCatalog);

            _cursorSystem = FindObjectOfType<Cursor>();

            // Options are loaded before ApplyVideoSettings because that call reads
            // _saveManager.Options.
            _saveManager.LoadOptions();
            ApplyVideoSettings();
            _staticDataManager.InitializeValues();

            // Clearing before regrouping keeps outcomes from being added twice if this grouping
            // runs again on the same object.
            _counterChangeOutcomeDict.Clear();

            foreach (CounterChangeOutcome c in _globalCounterChangeOutcomes)
            {
                List<CounterChangeOutcome> list;
                // The list is created the first time a counter is seen. For example, outcomes A
                // and B on counter X and C on counter Y give X→[A, B] and Y→[C].
                if (!_counterChangeOutcomeDict.TryGetValue(c.Counter, out list))
                {
                    list = new List<CounterChangeOutcome>();
                    _counterChangeOutcomeDict[c.Counter] = list;
                }

                list.Add(c);
            }
        }

        void Start()
        {
            // Unity calls Start after the Awake of the scene's objects, so the data and instance
            // set up in Awake are ready here.
            NPCManager.InitNPCManager();

            // Either audio manager may be left unassigned in the inspector, in which case its
            // volume step is skipped.
            if (AudioSourceManager != null)
            {
                AudioSourceManager.VolumeChange();
            }

            if (MusicManager != null)
            {
                MusicManager.VolumeChange();
            }
        }

        /// <summary>
        /// Resets dynamic data to a fresh game, refreshes the HUD panels and hero view, reloads
        /// options and static values, and restarts the autosave timer. The load methods below call
        /// this first so that loaded values overwrite a clean state.
        /// </summary>
        public void NewGameInit()
        {
            _dynamicDataManager.Initialize(_staticDataManager.DataCatalog);
            _dynamicDataManager.InitializeNewGame();


            _hud.UpdateInventory();
            _hud.UpdateAbilities();
            _hud.UpdateDevices();
            _hud.LoadChittrHistory();
            _saveManager.LoadOptions();
            _staticDataManager.InitializeValues();
            _hud.InitializeHeroView();
            _saveManager.ResetAutosaveTimer();
        }

        /// <summary>
        /// Either fades to a scene and changes to it, or, in the debug path where the scene is
        /// already loaded, raises OnSceneLoad directly for the active scene.
        /// </summary>
        public void NewGameLoad()
        {
            instance.Hud.UpdateInventory();
            instance.Hud.UpdateAbilities();
            if (!SceneWrangler.instance.DebugNewGameInit)
            {
                if (!ForceLoadSceneLoadModule)
                {
                    // The lambda runs when the fade calls back, so the party leader's scene is
                    // read at that moment, not when NewGameLoad is called.
                    SceneWrangler.instance.Fade(FadeType.FadeOut, () => SceneWrangler.instance.ChangeScene(_dynamicDataManager.CurrentParty.PartyLeader.Scene, false));

                }
                else
                {
                    SceneWrangler.instance.Fade(FadeType.FadeOut, () => SceneWrangler.instance.ChangeScene("SceneLoadModule", false));
                    // The flag is cleared right after the fade is requested, so only this one load
                    // is redirected.
                    ForceLoadSceneLoadModule = false;
                }
            }
            else
            {
                // Scene is already loaded. We can create the SceneManager right away. 
                if (SceneWrangler.instance.OnSceneLoad != null)
                {
                    SceneWrangler.instance.OnSceneLoad(SceneWrangler.instance.ActiveScene);
                }
            }
        }



        /// <summary>
        /// Runs every outcome registered for this counter that matches the change, then notifies
        /// music. Each outcome runs at most once per call: either its ChangeType shares a flag bit
        /// with type, or the event carries AfterValueIsMet, the outcome listens for AtValue and its
        /// Value equals the new value. Both paths also require the outcome's condition to hold. For
        /// example, an outcome with ChangeType AtValue and Value 3, given type AfterValueIsMet and
        /// value 3, fails the first test when the two flags share no bit and passes the second. A
        /// counter with no outcomes goes straight to the music step.
        /// </summary>
        public void OnCounterChanged(CounterData counter, CounterChangedType type, int value)
        {
            List<CounterChangeOutcome> list;
            if (_counterChangeOutcomeDict.TryGetValue(counter, out list))
            {
                foreach (CounterChangeOutcome c in list)
                {
                    // A bitwise test for any shared flag: ChangeType and type only need one bit in
                    // common.
                    if ((c.ChangeType & type) > 0 && c.Condition.IsSatisfied)
                    {
                        c.Outcome.RunSequence();
                    }
                    else if ((type & CounterChangedType.AfterValueIsMet) > 0 && (c.ChangeType & CounterChangedType.AtValue) > 0 && c.Value == value && c.Condition.IsSatisfied)
                    {
                        c.Outcome.RunSequence();
                    }
                }

            }

            // Runs whether or not any outcome matched, and also for counters that have no
            // registered outcomes.
            MusicManager.NotifyCounterChanged(counter, value);
        }

        public void MeltGameState(ref CrystalGameState _gameState)
        {
            // The game state is passed by ref, so the dynamic data manager can work on or replace
            // the caller's variable.
            _dynamicDataManager.MeltData(_staticDataManager, ref _gameState);
        }

        public void ApplyVideoSettings()
        {
            VideoSettingsHelper.ApplyVideoSettings(_saveManager.Options, this);
        }

        public void AddActiveOutcomeSequence(OutcomeSequence sequence)
        {
            // Duplicates are not checked. RemoveActiveOutcomeSequence drops only the first match.
            _runningSequences.Add(sequence);
        }

        public void RemoveActiveOutcomeSequence(OutcomeSequence sequence)
        {
            _runningSequences.Remove(sequence);
        }

        public void StopAllActiveSequences()
        {
            // Loops over a snapshot, so the live list can change during the loop (for example
            // through RemoveActiveOutcomeSequence) without breaking the enumeration.
            foreach (OutcomeSequence sequence in new List<OutcomeSequence>(_runningSequences))
            {
                sequence.ForceStopSequence();
            }
        }

        /// <summary>
        /// Played by AddAbilities, AddDevices and AddItems after their HUD panel is refreshed.
        /// </summary>
        [SerializeField] AudioClip itemAddedSound;
        public void AddAbilities(AbilityData[] abilities)
        {
            // An empty array returns before anything changes. A null array throws on Length here,
            // whereas AddDevices returns.
            if (abilities.Length == 0) return;

            _dynamicDataManager.AddAbilities(abilities);
            //Show their display.

            if (!CurrentSceneManager.IsHudSuppressed)
            {
                _hud.ShowHUD();
            }

            _hud.UpdateAbilities();
            instance.PlayWorldSound(itemAddedSound);




        }

        public void RemoveAbilities(AbilityData[] abilities)
        {
            // Removal refreshes the panel but neither shows the HUD nor plays a sound.
            if (abilities.Length == 0) return;
            _dynamicDataManager.RemoveAbilities(abilities);
            _hud.UpdateAbilities();
        }

        public void AddDevices(AbilityData[] devices)
        {
            // Unlike abilities and items, devices accept a null array and return without changes.
            if (devices==null) return;
            if (devices.Length == 0) return;

            _dynamicDataManager.AddDevices(devices);
            //Show their display.

            if (!CurrentSceneManager.IsHudSuppressed)
            {
                _hud.ShowHUD();
            }

            _hud.UpdateDevices();
            instance.PlayWorldSound(itemAddedSound);

        }

        public void RemoveDevices(AbilityData[] devices)
        {
            if (devices == null) return;
            if (devices.Length == 0) return;
            _dynamicDataManager.RemoveDevices(devices);
            _hud.UpdateDevices();
        }

        public void AddItems(ItemData[] items)
        {
            // Same flow as AddAbilities: data first, optional HUD show, inventory refresh, then
            // the sound.
            if (items.Length == 0) return;

            _dynamicDataManager.AddItems(items);
            //Show their display.

            if (!CurrentSceneManager.IsHudSuppressed)
            {
                _hud.ShowHUD();
            }

            _hud.UpdateInventory();
            instance.PlayWorldSound(itemAddedSound);

        }

        public void RemoveItems(ItemData[] items)
        {
            if (items.Length == 0) return;
            _dynamicDataManager.RemoveItems(items);
            _hud.UpdateInventory();
        }

        public void QueueMessages(string[] messages, OutcomeActionBase outcome)
        {
            // Hands the messages and the triggering outcome straight to the HUD queue.
            _hud.QueueMessages(messages, outcome);
        }

        /// <summary>
        /// This function converts special bracketed characters into their rightful
        /// content. For example if the message contains '{player}', it's going to
        /// replace that with the saved player name.
        /// </summary>
        /// <param name="messages">list of strings you want to parse</param>
        /// <returns> string[] of strings that have been parsed for special characters</returns>
        public string[] ParseSpecialCharacters(string[] messages)
        {
            // Builds a new array of the same length, so the caller's array is left unchanged and
            // an empty input gives an empty result.
            string[] parsedMessages = new string[messages.Length];
            for (int index = 0; index < messages.Length; index++)
            {
                string message = messages[index];
                parsedMessages[index] = _dynamicDataManager.ParseText(message);
            }
            return parsedMessages;
        }
        /// <summary>Use this function to convert special string characters into their appropriate content.</summary>
        public string ParseSpecialCharacters(string lineText)
        {
            return _dynamicDataManager.ParseText(lineText);
        }

        internal void PlayLocalSound(AudioSource audioSource)
        {
            if (audioSource == null)
                return;

            // The volume is re-read from the options on every play, so a changed effects setting
            // applies from the next call.
            audioSource.volume = _saveManager.Options.EffectsVolume;
            audioSource.Play();
        }

        internal void StopLocalSound(AudioSource audioSource)
        {
            if (audioSource == null)
                return;

            audioSource.Stop();
        }

        public void PlayWorldSound(AudioClip audioClip)
        {
            if (audioClip == null)
                return;

            // Plays the clip once (not looped) with no mixer group name; a null clip is ignored
            // before reaching the manager.
            AudioSourceManager.PlaySound(audioClip, false, null);
        }

        public void PlayWorldSound(AudioClip audioClip, string mixGroupName)
        {
            if (audioClip == null)
                return;

            // Same as the one-argument overload, but routes the clip into the named mixer group.
            AudioSourceManager.PlaySound(mixGroupName, audioClip, false);
        }

        public void PlayLoopedSound(AudioClip audioClip)
        {
            if (audioClip == null)
                return;

            // Starts the loop only if the clip isn't already playing, so repeated calls don't
            // stack copies of it.
            if (!AudioSourceManager.SoundIsPlaying(audioClip))
            {
                AudioSourceManager.PlaySound(audioClip, true, null);
            }
        }

        public void CheckAmbientSounds(AudioClip[] _clips)
        {
            AmbientAudioManager.InitializeAmbientSounds(_clips);
        }

        internal void StopWorldSound(AudioClip audioClip)
        {
            if (audioClip == null)
                return;

            AudioSourceManager.StopSound(audioClip);
        }

        internal void PlayTargetSound(TargetId targetSoundPlayer)
        {
            if (targetSoundPlayer == null)
                return;

            // The current scene manager plays the target's sound at the effects volume from the
            // options.
            CurrentSceneManager.PlayTargetSound(targetSoundPlayer, _saveManager.Options.EffectsVolume);
        }

        internal void PlayOneShotAnimation(OneShotAnimation.Id animationId, Action _onFinishAction = null)
        {
            // None is a no-op. Otherwise the leader's Animator receives the trigger mapped from
            // the id, and the finish callback is registered only when given.
            if (animationId == OneShotAnimation.Id.None)
                return;

            CurrentSceneManager.CurrentParty.Leader.GetComponent<Animator>().SetTrigger(OneShotAnimation.GetTrigger(animationId));

            if (_onFinishAction != null)
            {
                CurrentSceneManager.CurrentParty.Leader.SetAnimFinish(_onFinishAction);
            }

        }

        internal void UnlockHero(int heroIndex)
        {
            // Negative indices are ignored, and the HUD is changed only when the dynamic data
            // reports that the unlock took effect. DisableHero follows the same pattern.
            if (heroIndex >= 0)
            {
                if (_dynamicDataManager.UnlockHero(heroIndex))
                {
                    _hud.UnlockHero(heroIndex);
                }
            }
        }

        internal void DisableHero(int heroIndex)
        {
            if (heroIndex >= 0)
            {
                if (_dynamicDataManager.DisableHero(heroIndex))
                {
                    _hud.DisableHero(heroIndex);
                }
            }
        }

        internal void SwitchToHero(int heroIndex)
        {
            if (heroIndex >= 0)
            {
                // The current hero's scene data is saved before the HUD switches only when a scene
                // manager exists.
                if (SceneManager.instance != null)
                {
                    _dynamicDataManager.ApplyHeroSceneData();
                }
                _hud.SwitchToCharacter(heroIndex);
            }
        }

        public void ForceSwitchToHero(int heroIndex)
        {
            if (heroIndex >= 0)
            {
                // The forced variant also requires a current hero before saving its scene data.
                if (SceneManager.instance != null && SceneManager.instance.CurrentHero)
                {
                    _dynamicDataManager.ApplyHeroSceneData();
                }
                _hud.ForceSwitchToCharacter(heroIndex);
            }
        }

        public void AddHeroToParty(HeroNum heroToAdd, Vector3 heroSpawnPos, Facing heroFacing)
        {
            // With no scene manager nothing happens. Otherwise the follower is spawned in the
            // scene, recorded in data, and unlocked in the HUD through the enum's integer value.
            if (SceneManager.instance != null)
            {
                SceneManager.instance.AddFollower(heroToAdd, heroSpawnPos, heroFacing);
                _dynamicDataManager.AddFollower(heroToAdd);
                _hud.UnlockHero((int)heroToAdd);
            }
        }

        public void RemoveHeroFromParty(HeroNum heroToRemove)
        {
            if (SceneManager.instance != null)
            {
                // Removing the current leader logs an error and returns with nothing changed.
                if (SceneManager.instance.CurrentParty.Leader.hero == heroToRemove)
                {
                    Debug.LogError("Removing party leader not implemented!");
                    return;
                }
                _hud.DisableHero((int)heroToRemove);
                SceneManager.instance.RemoveFollower(heroToRemove);
                _dynamicDataManager.RemoveFollower(heroToRemove);
            }
        }

        /// <summary>
        /// Load an episode 1 save game from a file
        /// </summary>
        public void LoadEp1Save(string _file)
        {
            // The order matters: NewGameInit resets the state, GetEp1Values overlays the file's
            // values, and LoadNewGame moves to the scene.
            NewGameInit();
            _saveManager.GetEp1Values(_file);
            LoadNewGame();
        }

        /// <summary>
        /// Load the default episode 1 values
        /// </summary>
        public void LoadEp1DefaultSave()
        {
            NewGameInit();
            _saveManager.GetEp1DefaultValues();
            LoadNewGame();
        }

        /// <summary>
        /// Load New Game (both default values and save file)
        /// </summary>
        private void LoadNewGame()
        {
            NewGameLoad();
        }

        public void PanToTarget(string panTarget, Vector3 zoomOffset, float time = 1, float cameraSize = 0)
        {
            // The literal "Hero" pans to the hero and attaches the camera. Any other string is
            // looked up by GameObject name, and a name that isn't found passes null on to the
            // scene manager.
            if (panTarget == "Hero")
            {
                CurrentSceneManager.PanToHeroAndAttach(time, zoomOffset, cameraSize);
                return;
            }

            GameObject pan = GameObject.Find(panTarget);
            CurrentSceneManager.PanToTarget(pan, time, zoomOffset, cameraSize);

        }

        public void SetAnimParams(AnimParamSet paramSet, Action onFinishAction = null)
        {
            // The object is found by name each call; a missing object makes the method return with
            // nothing set.
            GameObject animObject = GameObject.Find(paramSet.ObjectName);

            if (animObject == null)
                return;

            // GetComponentInChildren also checks the object itself, and parents are searched only
            // if that finds nothing. The finish action is set even when it is null.
            Character character = animObject.GetComponentInChildren<Character>();

            if (character == null)
            {
                character = animObject.GetComponentInParent<Character>();
            }

            if (character)
            {
                character.SetAnimFinish(onFinishAction);
            }



            // By default GetComponentsInChildren skips inactive objects, so animators on inactive
            // children are not changed.
            Animator[] animators = animObject.GetComponentsInChildren<Animator>();
            if (animators == null || animators.Length == 0)
                return;



            foreach (Animator animator in animators)
            {
                // The parameter-name check runs only in the editor. In builds, every found
                // animator receives the set call whether or not it has the parameter.
                if (Application.isEditor)
                {
                    if (animator.parameterCount == 0)
                        continue;


                    bool foundParam = false;

                    foreach (AnimatorControllerParameter animParameter in animator.parameters)
                    {
                        if (animParameter.name == paramSet.ParamName)
                        {
                            foundParam = true;
                            break;
                        }

                    }

                    if (!foundParam)
                    {
                        continue;
                    }
                }

                switch (paramSet.Type)
                {
                    case AnimatorControllerParameterType.Bool:
                        // Only "true", "TRUE" or "True" give true. Any other text, such as "1" or
                        // "yes", sets the bool to false.
                        bool val = paramSet.Value == "true" || paramSet.Value == "TRUE" || paramSet.Value == "True";
                        animator.SetBool(paramSet.ParamName, val);
                        break;

                    case AnimatorControllerParameterType.Trigger:
                        animator.SetTrigger(paramSet.ParamName);
                        break;

                    case AnimatorControllerParameterType.Float:
                        float newFloat = 0.0f;

                        // Invariant culture makes "0.5" parse the same on any locale; text that
                        // fails to parse leaves the parameter untouched.
                        if (float.TryParse(paramSet.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out newFloat))
                        {
                            animator.SetFloat(paramSet.ParamName, newFloat);
                        }
                        break;

                    case AnimatorControllerParameterType.Int:
                        int newInt = 0;

                        // Parses with the current culture; text that fails to parse, such as
                        // "2.5", leaves the parameter unchanged.
                        if (int.TryParse(paramSet.Value, out newInt))
                        {
                            animator.SetInteger(paramSet.ParamName, newInt);
                        }
                        break;
                }
            }
        }

        public void HeroWalkToPosition(Transform target)
        {

            // The whole current party walks to the target's world position.
            CurrentSceneManager.CurrentParty.WalkToPosition(target.position);
        }


        public void ZoomBack()
        {
            // Unzooming is skipped while the HUD is showing a message.
            if (!Hud.IsShowingMessage)
            {
                CurrentSceneManager.AttemptToUnzoom();
            }

        }


        public void ChangeScene(string scene, bool forceSceneChange = false)
        {
            SceneWrangler.instance.ChangeScene(scene, forceSceneChange);
        }

        /// <param name="index">the index of the character you want to switch to</param>
        public void ChangeHero(int index)
        {
            ChangeHero(index, false);
        }

        /// <summary>
        /// Change the current hero to one specified by the index. 
        /// The index corrosponds to the order in which they were added! Not their enum value.
        /// </summary>
        /// <param name="index">the index of the character you want to switch to</param>
        public void ChangeHero(int index, bool skipInit)
        {
            // The outgoing hero's scene data is saved before the index changes; otherwise it would
            // be written under the new hero.
            _dynamicDataManager.ApplyHeroSceneData();

            _dynamicDataManager.SwitchHero(index);
            _hud.UpdateInventory();
            _hud.UpdateAbilities();
            _hud.UpdateDevices();


            // If the new leader is in the active scene, the swap happens in place; otherwise that
            // hero's scene is loaded.
            if (_dynamicDataManager.CurrentParty.PartyLeader.Scene == SceneWrangler.instance.ActiveScene)
            {
                //Swap to the hero in there current position.
                SceneManager.instance.SwitchLeader();
            }
            else
            {
                //Hero is in a different scene. Load it. The SceneManager will take care of the switch when that scene loads. 
                ChangeScene(_dynamicDataManager.CurrentParty.PartyLeader.Scene);
            }
        }
        public void PauseAllHeroeActions(float forTime)
        {
            // Pauses the current hero for the given time, and also clears pending input when no
            // conversation is active. With no scene manager or hero it does nothing.
            if (CurrentSceneManager != null && CurrentSceneManager.CurrentHero != null)
            {
                CurrentSceneManager.CurrentHero.PauseAllActions(forTime);

                if (instance.Hud.GetActiveConversation() == null)
                {

                    CurrentSceneManager.ClearPendingInput();
                }
            }
        }

        public void PauseALLHeroActions()
        {
            if (CurrentSceneManager != null && CurrentSceneManager.CurrentHero != null)
            {
                // Calls only PauseMovement: unlike PauseAllHeroeActions, it takes no duration and
                // clears no pending input.
                CurrentSceneManager.CurrentHero.PauseMovement();
            }
        }

        public void UnPauseHeroActions()
        {
            if (CurrentSceneManager != null && CurrentSceneManager.CurrentHero != null)
            {
                CurrentSceneManager.CurrentHero.UnPauseAllActions();
            }
        }

        public void ExitToStartCleanup()
        {
            // The zoom target is reset only when zoomed. The main camera is then set to a fixed
            // orthographic size of 5.4 and ambient audio is cleared.
            if (CurrentSceneManager != null && CurrentSceneManager.isZoomed)
            {
                CurrentSceneManager.ResetCurrentZoomTarget();
            }
            MainCamera.orthographicSize = 5.4f;
            AmbientAudioManager.ClearAmbientAudio();

        }
    }
}
