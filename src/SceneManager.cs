/*
 * Runs one adventure-game scene: it spawns the parties, drives the camera and zoom close-ups,
 * handles pointer input and verbs, and passes counter changes on to scene reactions. Start caches
 * the game, HUD, cursor and camera services and then spawns the heroes, so most other members
 * expect Start to have run. Input moves through one chain: highlight sets the cursor state; select
 * opens the verb menu, runs a verb or ends targeting; a verb that needs an approach is parked as
 * pending until the hero's navigation agent reports arrival. Counter changes come in through
 * OnCounterChanged, which runs the matching outcomes and events, notifies listeners and updates
 * the hero tint.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Cursor = AdventureCore.Cursor;

namespace AdventureCore
{
    /// <summary>
    /// Behaves as a per-scene singleton. Awake publishes it through the static instance and Start
    /// registers it as the game manager's current scene manager.
    /// </summary>
    public sealed class SceneManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and set to null in Cleanup, so it is only valid while a scene manager is
        /// loaded.
        /// </summary>
        [HideInInspector]
        public static SceneManager instance;

        [Tooltip("The root environment game object. Set's hero as a child of it.")]
        [SerializeField]
        private GameObject _environmentRoot;

        /// <summary>
        /// Awake groups these by counter into _counterChangeOutcomeDict. Entries with no counter
        /// are skipped.
        /// </summary>
        [Tooltip("Outcomes activated on counter changes.")]
        [SerializeField]
        private CounterChangeOutcome[] _localCounterChangeOutcomes;

        /// <summary>
        /// Awake groups these by counter into _counterChangeEventDict. The empty default lets
        /// Awake's loop run when nothing is assigned.
        /// </summary>
        [Tooltip("Events invoked on counter changes.")]
        [SerializeField]
        private CounterChangeEvent[] _localCounterChangeEvents = new CounterChangeEvent[0];

        /// <summary>
        /// These markers and the perspective map go to every spawned hero, follower and NPC through
        /// SetFloorMarkers.
        /// </summary>
        [Space(20)]
        [Header("Extents")]
        
        [Tooltip("Rear scene marker used for player sprite scaling.")]
        public Transform _rearMarker;
        [Tooltip("Front scene marker used for player sprite scaling.")]
        public Transform _frontMarker;
        [Tooltip("Left scene marker used for player scaling.")]
        public Transform _leftMarker;
        [Tooltip("If we want a three point scale system in an area, use this")]
        public HeroScaleHandler ThreePointScaleObject;
        [Tooltip("Perspective map for player sprite scaling (optional).")]
        public Texture2D _perspectiveMap;

        [Space(20)]
        [Header("Hero Colors")]
        [Tooltip("Counters controlling hero color.")]
        [DontAllowSceneObject]
        [SerializeField]
        private CounterData _heroColorControlCounter;

        /// <summary>
        /// SetHeroTintFromCounter uses the control counter's value as an index into this array and
        /// clamps it to the ends.
        /// </summary>
        [Tooltip("Specific hero tint for this scene; uses hero color control counter. If no counter exist, uses index 0 heroTint automatically.")]
        [SerializeField]
        private Color[] _heroTint;

        [Space(20)]
        [Header("Spawn Arrival")]
        
        [Tooltip("The ambient sounds that are playing in this scene")]
        [SerializeField]
        private AudioClip[] ambientSounds;

        /// <summary>
        /// SpawnHeroes uses the first entry whose PreviousScene matches the scene just left. If the
        /// array is empty, Start does not spawn any heroes.
        /// </summary>
        [Tooltip("Spawn points for this scene attached to particular last room visited.")]
        [SerializeField]
        private HeroSpawnPoint[] _heroSpawnPoints;

        /// <summary>
        /// RunArrivalSequence runs this before _arrivalOutcome.
        /// </summary>
        public OutcomeSequence PreArrivalOutcome;

        [SerializeField]
        private OutcomeSequence _arrivalOutcome;
        public bool HideHUDOnArrival;
        public bool ShowHUDOnArrival = true;
        public bool NoHUDInScene;

        [Tooltip("The orthographic size of this scene")]
        [SerializeField]
        private float orthoSize = 5.4f;
        [Tooltip("If this scene has a unique orthographic size")]
        [SerializeField]
        private bool setOrthoSize;
        
        /// <summary>
        /// When this counter reads above zero, the OrthoSize property returns OrthoSizeOverride
        /// instead of orthoSize.
        /// </summary>
        public CounterData OrthoSizeOverrideCounter;
        public float OrthoSizeOverride = 5.4f;
        public float ConvoOrthoSize = 3f;
        
        [SerializeField]
        private CameraExtents extents;
        [Tooltip("HUD to use for this scene")]
        [SerializeField]
        private int _hudIndex;
        [Tooltip("Hide the hero sprite in this scene")]
        [SerializeField]
        private bool _hideHero;
        public bool BlockSaving;
        public bool EnforceNPCSceneChecks = true;
        public bool AllowPauseAnytime;
        public MoviePlayer SceneMoviePlayer;

        [DontAllowSceneObject]
        public VerbData HeroConversationData;

        [Tooltip("Debug: fake last room for spawn points.")]
        public string debugLastRoom;

        [Tooltip("Debug: set hero to start with.")]
        public string debugHero;
        public bool DebugIgnoreSceneFadeIn;

        public ConversationUi ConversationUIOverride;

        [HideInInspector]
        public TargetId LastTargetId;

        /// <summary>
        /// Resolves the singleton lazily, so the property works even before Start assigns
        /// _gameManager.
        /// </summary>
        public GameManager GameManager
        {
            get
            { 
                if (_gameManager == null)
                {
                    _gameManager = AdventureCore.GameManager.instance;
                }

                return _gameManager;
            }
        }
        /// <summary>
        /// Invoked with the verb and its object each time DoVerb engages a verb, and when a
        /// walk-to-verb begins, which is before the verb fires.
        /// </summary>
        [HideInInspector]
        public SceneManager.VerbListenerEvent VerbListener = new SceneManager.VerbListenerEvent();

        public Party CurrentParty
        {
            get
            {
                return _currentParty;
            }
        }

        /// <summary>
        /// Parties spawned in this scene that the player does not control. AddFollower takes a
        /// leader out of this list and RemoveFollower adds one.
        /// </summary>
        [HideInInspector]
        public List<Party> OtherParties = new List<Party>();
        
        /// <summary>
        /// Reads the leader of the controlled party. Methods that may run before a leader exists
        /// guard against null.
        /// </summary>
        public Hero CurrentHero
        {
            get
            { 
                return _currentParty.Leader;
            }
        }

        public bool SetOrthoSize
        {
            get
            {
                return setOrthoSize;
            }
        }
        
        /// <summary>
        /// Example: with the override counter at 1 this returns OrthoSizeOverride. At 0 or with no
        /// counter assigned it returns orthoSize.
        /// </summary>
        public float OrthoSize
        {
            get
            {
                if (OrthoSizeOverrideCounter != null && OrthoSizeOverrideCounter.GetValue() > 0)
                {
                    return OrthoSizeOverride;
                }
                else
                {
                    return orthoSize;
                }
            }
        }

        /// <summary>
        /// An override set by SetOverrideCameraExtents wins until ClearOverrideExtents runs, and
        /// every camera attach goes through this property.
        /// </summary>
        public CameraExtents ActiveExtents
        {
            get
            {
                if (_extentOverride != null) return _extentOverride ;
                return extents; 
            }
        }

        public bool IsTargeting
        {
            get { return _targetingVerb != null; }
        }

        public bool HasPendingVerb
        {
            get { return _pendingVerb != null; }
        }

        public Verb PendingVerb
        {
            get { return _pendingVerb; }
        }

        public AbstractInteractable HighlightedThing
        {
            get { return _highlightedThing; }
        }

        public AbstractInteractable SelectedThing
        {
            get { return _selectedThing; }
        }

        /// <summary>
        /// Set only in SetCurrentZoomTarget and cleared in FinishResetZoom. While a zoom-in is
        /// still animating, isZoomed stays false.
        /// </summary>
        private ZoomTarget currentZoomTarget { get; set; }

        public bool isZoomed
        {
            get { return currentZoomTarget != null; }
        }

        public bool IsHudSuppressed
        {
            // True only while a zoom target is active and that target asked for the HUD to be
            // hidden.
            get { return currentZoomTarget != null && !currentZoomTarget.ShowHUD; }
        }

        public TrialManager TrialManager
        {
            get
            {
                // Looks up TrialManager on this same game object the first time the property is
                // read and caches the result.
                if(_trialManager == null)
                {
                    _trialManager = GetComponent<TrialManager>();
                }

                return _trialManager;
            }
        }

        private Party _currentParty = new Party();
        
        /// <summary>
        /// Listeners keyed by counter. HashSet makes a repeated registration of the same listener
        /// count once.
        /// </summary>
        private Dictionary<CounterData, HashSet<ICounterListener>> _counterListeners =
            new Dictionary<CounterData, HashSet<ICounterListener>>();

        /// <summary>
        /// Lookup built in Awake so that OnCounterChanged only walks the outcomes for the counter
        /// that changed, in their serialized order.
        /// </summary>
        private Dictionary<CounterData, List<CounterChangeOutcome>> _counterChangeOutcomeDict =
            new Dictionary<CounterData, List<CounterChangeOutcome>>();

        private Dictionary<CounterData, List<CounterChangeEvent>> _counterChangeEventDict =
            new Dictionary<CounterData, List<CounterChangeEvent>>();

        /// <summary>
        /// Holds every interactable that registered, whether or not it has a TargetId.
        /// </summary>
        private List<Interactable> _sceneInteractables = new List<Interactable>();

        private bool                                                _sceneInputEnabled = true;
        /// <summary>
        /// Groups interactables by TargetId so that PlayTargetSound can reach all objects that
        /// share an id. An id's entry is removed once its set empties.
        /// </summary>
        private Dictionary<TargetId, HashSet<Interactable>>         _targets           = new Dictionary<TargetId, HashSet<Interactable>>();
        /// <summary>
        /// Hovered objects in the order they were first highlighted. When the current highlight
        /// clears, the last entry is highlighted again, so overlapping hotspots fall back
        /// correctly.
        /// </summary>
        private List<AbstractInteractable>                          _highlightedObjectsStack = new List<AbstractInteractable>();
        private AbstractInteractable                                _highlightedThing;
        private AbstractInteractable                                _selectedThing;
        /// <summary>
        /// A verb waiting for the hero to reach its object. It runs when the navigation agent
        /// reports arrival and is dropped if the destination turns out invalid.
        /// </summary>
        private Verb                                                _pendingVerb;
        /// <summary>
        /// A verb, such as an item or ability, waiting for the player to pick what it should be
        /// used on. While it is set, SelectThing sends the click to it.
        /// </summary>
        private Verb                                                _targetingVerb;
        /// <summary>
        /// Set only for targeting verbs that had to walk first. DoPendingVerb calls Target on it
        /// rather than Engage.
        /// </summary>
        private Interactable                                        _pendingTarget;
        private bool                                                _lookingAtItem;
        private bool                                                _remainZoomedOnSceneSwitch;
        private FollowCamera                                    _followCamera;
        private ZoomCamera                                          _zoomCamera;
        private GameManager                                         _gameManager;
        private Camera                                              _mainCamera;
        /// <summary>
        /// Outcomes that registered as running. HasPendingOutcomes reports whether any are still
        /// active.
        /// </summary>
        private List<OutcomeBase> _activeOutcomes = new List<OutcomeBase>();
        private CameraExtents _extentOverride;

        private float _cursorMoveSpeed;
        private bool _lockCursor;
        private Sprite _cursorOverride;
        private TrialManager _trialManager;
        private Hud                                                 _hud;
        private Cursor                  _cursor;

        [SerializeField] private UnityEvent OnSceneEnd;

        /// <summary>
        /// The inventory or ability slot that DoVerb last selected, so CancelTarget can deselect
        /// it.
        /// </summary>
        private AbstractInteractable currentlySelectedInvAbl;
        private Interactable _pendingInteractable;
        /// <summary>
        /// Records whether the HUD was hidden before zooming, so FinishResetZoom can restore that
        /// state and not always show the HUD.
        /// </summary>
        private bool _preZoomHudHidden;
        /// <summary>
        /// Callback stored by ZoomToTarget and passed to BlurIn in SetCurrentZoomTarget. It is then
        /// cleared so it runs for only one zoom.
        /// </summary>
        private Action OnZoomComplete;

        private void Awake()
        {
            instance = this;
            // Several entries may share a counter. Each gets its own place in the list for that
            // counter and the serialized order is kept.
            foreach (var outcome in _localCounterChangeOutcomes)
            {
                if(outcome.Counter == null)
                {
                    continue;
                }

                if(!_counterChangeOutcomeDict.TryGetValue(outcome.Counter, out var outcomeList))
                {
                    outcomeList = new List<CounterChangeOutcome>();
                    _counterChangeOutcomeDict[outcome.Counter] = outcomeList;
                }

                outcomeList.Add(outcome);
            }

            foreach (var counterEvent in _localCounterChangeEvents)
            {
                if(counterEvent.Counter == null)
                {
                    continue;
                }

                if(!_counterChangeEventDict.TryGetValue(counterEvent.Counter, out var eventList))
                {
                    eventList = new List<CounterChangeEvent>();
                    _counterChangeEventDict[counterEvent.Counter] = eventList;
                }

                eventList.Add(counterEvent);
            }

            // This hides the HUD before Start runs. It needs a live game manager singleton because
            // this can be the first scene object to wake.
            if (HideHUDOnArrival)
            {
                if(GameManager.instance)
                {
                    GameManager.instance.Hud.HideHUDComplete();
                }
            }

        }

        private void Start()
        {
            // Every cached reference below comes from singletons or the main camera. Later methods
            // use them without null checks, so Start has to finish first.
            _gameManager = GameManager.instance;
            _gameManager.CurrentSceneManager = this;

            _hud = SceneWrangler.instance.Hud;
            _cursor = FindObjectOfType<Cursor>();
            _cursor.visible = true;
            _mainCamera = _gameManager.MainCamera;
            _followCamera = _mainCamera.GetComponent<FollowCamera>();
            _zoomCamera = _mainCamera.GetComponent<ZoomCamera>();
            if (HideHUDOnArrival)
            {
                _gameManager.Hud.HideHUDComplete();
            }

            // The cursor takes the race of the saved party leader, probably so its look matches
            // the hero. This is only done when both the party data and the cursor exist.
            if(GameManager.instance._dynamicDataManager.CurrentParty != null && _cursor)
            {
                _cursor.race = GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.race;
            }
            
            // Heroes are spawned before the camera is turned on. SpawnHeroes attaches the follow
            // camera to the new leader through UpdateCurrentHero.
            if(_heroSpawnPoints != null && _heroSpawnPoints.Length>0)
            SpawnHeroes();
            NPC[] npcs = FindObjectsOfType<NPC>();
            if(npcs != null)
            {
                for (var i = 0; i < npcs.Length; i++)
                {
                    npcs[i].SetFloorMarkers(_leftMarker, _rearMarker, _frontMarker, ThreePointScaleObject, _perspectiveMap);
                }
            }
            
            // Scenes without a custom size reset the camera to 5.4, so a size left over from an
            // earlier scene does not carry over.
            if (setOrthoSize)
            {
                _followCamera.SetOrthoSize(OrthoSize);
            }
            else
            {
                _followCamera.SetOrthoSize(5.4f);
            }

            _followCamera.TurnOn();

            _gameManager.CheckAmbientSounds(ambientSounds);
            _gameManager.Hud.UpdateHUD(_hudIndex);

            if (ShowHUDOnArrival)
            {
                _gameManager.Hud.ShowHUD();
            }

            // Debug-only: forces the fade alpha to 1 when the scene fade-in should be skipped and
            // the fade is still below fully opaque.
            if (DebugIgnoreSceneFadeIn && SceneWrangler.instance.GetCurrentFadeAlpha() < 1)
            {
                SceneWrangler.instance.DebugSetFadeAlpha(1);
            }
        }

        /// <summary>
        /// Update party array for spawned heroes. Will have to remove this if we have a different number of parties in different scenes.
        /// </summary>
        private void SpawnHeroes()
        {
            // Read once before the loop, because every party compares its spawn points against the
            // same scene that was just left.
            var lastRoom = SceneWrangler.instance.LastScene;
            for (int i = 0; i < _gameManager._dynamicDataManager.Parties.Length; i++) 
            {
                //spawn all possible heroes (with their registered followers)
                Hero thisHeroPrefab = _gameManager._dynamicDataManager.Parties[i].PartyLeader.HeroPrefab;
                
                string thisHeroScene = _gameManager._dynamicDataManager.Parties[i].PartyLeader.Scene;
                
                var isCurrent = false;
                
                //deal with these differently when receiving multiple parties
                if (_gameManager._dynamicDataManager.CurrentParty.PartyLeader == _gameManager._dynamicDataManager.Parties[i].PartyLeader)
                {
                    isCurrent = true;
                }
                
                // Other parties only appear if their leader was last stored in this scene. The
                // controlled party always spawns.
                if (isCurrent || thisHeroScene == SceneWrangler.instance.ActiveScene)
                {
                    Party thisParty = null;

                    // A non-controlled party gets a fresh Party object, filled below. The
                    // controlled party reuses _currentParty, and its leader is set later by
                    // UpdateCurrentHero.
                    if (!isCurrent)
                    {
                        thisParty = new Party();
                        OtherParties.Add(thisParty);
                    }
                    
                    var thisHero = Instantiate(thisHeroPrefab);
                    thisHero.transform.SetParent(_environmentRoot.transform);
                    thisHero.SetFloorMarkers(_leftMarker, _rearMarker, _frontMarker, ThreePointScaleObject, _perspectiveMap);
                    // Starts every leader at its saved position and facing. The controlled leader
                    // may be moved again below by a spawn point.
                    thisHero.transform.position = _gameManager._dynamicDataManager.Parties[i].PartyLeader.Position;
                    thisHero.SwitchFacing(_gameManager._dynamicDataManager.Parties[i].PartyLeader.faceDirection);
                    if (isCurrent)
                    {
                        CurrentParty.PartyMembers = new Hero[_gameManager._dynamicDataManager.Parties[i].Followers.Length];
                    }
                    else
                    {
                        thisParty.Leader = thisHero;
                        thisParty.PartyMembers = new Hero[_gameManager._dynamicDataManager.Parties[i].Followers.Length];
                    }
                    
                    // Each follower is instantiated at its own saved position. The index x keeps
                    // followers in the same order as the saved data.
                    for (int x = 0; x < _gameManager._dynamicDataManager.Parties[i].Followers.Length; x++)
                    {
                        var newFollower = Instantiate
                            (_gameManager._dynamicDataManager.Parties[i].Followers[x].HeroPrefab);
                        newFollower.transform.SetParent(_environmentRoot.transform);
                        newFollower.transform.position = _gameManager._dynamicDataManager.Parties[i].Followers[x].Position;
                        newFollower.SwitchFacing(_gameManager._dynamicDataManager.Parties[i].Followers[x].faceDirection);
                        newFollower.SetFloorMarkers(_leftMarker, _rearMarker, _frontMarker, ThreePointScaleObject, _perspectiveMap);

                        if (isCurrent)
                        {
                            CurrentParty.PartyMembers[x] = newFollower;
                        }
                        else
                        {
                            thisParty.PartyMembers[x] = newFollower;
                        }
                    }

                    // Spawn points only apply when the controlled leader arrives from another
                    // scene. If its saved scene is the active scene, the saved position stands.
                    if (thisHeroScene != SceneWrangler.instance.ActiveScene & isCurrent)
                    {
                        foreach (HeroSpawnPoint item in _heroSpawnPoints)
                        {
                            // Matches the scene just left. A spawn point marked UseForLoader also
                            // matches when the previous scene is "SceneLoadModule". Only the first
                            // match is used, because of the break.
                            if (item.PreviousScene == lastRoom || (item.UseForLoader && lastRoom == "SceneLoadModule"))
                            {
                                // A LastPositionSpawner on the spawn location can supply the
                                // position. Otherwise the location's own transform position is
                                // used.
                                var positionSpawner = item.Location.GetComponent<LastPositionSpawner>();
                                if (positionSpawner)
                                {
                                    thisHero.transform.position = positionSpawner.GetSpawnPosition();
                                }
                                else
                                {
                                    thisHero.transform.position = item.Location.position;
                                }

                                thisHero.SwitchFacing(item.Facing);

                                // Followers are placed on the spawn location's own position, not
                                // on the spawner-supplied one, and take the same facing as the
                                // leader.
                                for (int x = 0; x < CurrentParty.PartyMembers.Length; x++)
                                {
                                    CurrentParty.PartyMembers[x].transform.position = item.Location.position;
                                    CurrentParty.PartyMembers[x].SwitchFacing(item.Facing);
                                }

                                item.Outcome.RunSequence();
                                break;
                            }
                        }
                    }

                    if (isCurrent)
                    {
                        // Called after the followers exist, because UpdateCurrentHero tints the
                        // whole party and may hide every member.
                        UpdateCurrentHero(thisHero);
                    }
                }
            }
        }

        /// <summary>
        /// Moves another party's leader into the controlled party. It either reuses the hero
        /// already spawned in OtherParties or instantiates one at followerPos with followerFacing.
        /// </summary>
        public void AddFollower(HeroNum followerToAdd, Vector3 followerPos, Facing followerFacing)
        {
            for (int i = 0; i < _gameManager._dynamicDataManager.Parties.Length; i++)
            {
                // Skips the saved party whose leader is the current leader, so the leader cannot
                // be added as its own follower.
                if (_gameManager._dynamicDataManager.Parties[i].PartyLeader.Hero != CurrentParty.Leader.hero)
                {
                    if (_gameManager._dynamicDataManager.Parties[i].PartyLeader.Hero == followerToAdd)
                    {
                        Hero followToAdd = null;
                        if (OtherParties != null)
                        {
                            for (int x = 0; x < OtherParties.Count; x++)
                            {
                                // When the hero already stands in the scene, its party is removed
                                // from OtherParties so the same hero is not tracked twice.
                                if (OtherParties[x].Leader.hero == followerToAdd)
                                {
                                    followToAdd = OtherParties[x].Leader;
                                    OtherParties.Remove(OtherParties[x]);
                                    break;
                                }
                            }
                        }
                        if (followToAdd == null)
                        {
                            followToAdd = Instantiate(_gameManager._dynamicDataManager.Parties[i].PartyLeader.HeroPrefab);
                            followToAdd.transform.SetParent(_environmentRoot.transform);
                            followToAdd.SetFloorMarkers(_leftMarker, _rearMarker, _frontMarker, ThreePointScaleObject, _perspectiveMap);
                            followToAdd.transform.position = followerPos;
                            followToAdd.SwitchFacing(followerFacing);
                        }
                        // PartyMembers is an array, so adding a member rebuilds it from a list.
                        // Example: two followers plus one gives a new array of three.
                        var list = new List<Hero>(CurrentParty.PartyMembers);
                        list.Add(followToAdd);
                        CurrentParty.PartyMembers = list.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the first member whose hero matches. If none matches, the method returns and
        /// nothing changes.
        /// </summary>
        public void RemoveFollower(HeroNum followerToRemove)
        {
            Hero followToRemove = null;
            for (int i = 0; i < CurrentParty.PartyMembers.Length; i++)
            {
                if (CurrentParty.PartyMembers[i].hero == followerToRemove)
                {
                    followToRemove = CurrentParty.PartyMembers[i];
                    break;
                }
            }
            if (followToRemove == null)
            {
                return;
            }
            // Takes the member out of the controlled party and makes it the leader of a new party
            // in OtherParties, so AddFollower can find it later.
            var list = new List<Hero>(CurrentParty.PartyMembers);
            list.Remove(followToRemove);
            CurrentParty.PartyMembers = list.ToArray();
            
            Party newParty = new Party();
            newParty.Leader = followToRemove;
            OtherParties.Add(newParty);
        }

        public void RunArrivalSequence()
        {
            // The pre-arrival outcome always runs before the arrival outcome.
            PreArrivalOutcome.RunSequence();
            _arrivalOutcome.RunSequence();
        }

        public void SwitchLeader()
        {
            // The arrival handlers are detached from the old leader before the switch and attached
            // to the new one after it. Otherwise the old leader's arrival could fire a pending
            // verb.
            UnregisterHeroStops();
            CurrentParty.SwitchLeader();
            RegisterHeroStops();

            if (_followCamera != null)
            {
                // The camera follows whichever hero leads now, inside the active extents.
                _followCamera.Attach(CurrentHero, ActiveExtents.LowerLeftExtent.transform, ActiveExtents.UpperRightExtent.transform);
            }
        }

        /// <summary>
        /// Replaces only the front and rear markers for every Character in the scene. The left
        /// marker, three-point scaler and perspective map stay as they are.
        /// </summary>
        public void SetOverrideFloorMarkers(Transform frontMarkerOverride, Transform rearMarkerOverride)
        {
            Character[] characters = FindObjectsOfType<Character>();
            if (characters != null)
            {
                for (int i = 0; i < characters.Length; i++)
                {
                    characters[i].SetFloorMarkers(_leftMarker, rearMarkerOverride, frontMarkerOverride, ThreePointScaleObject, _perspectiveMap);
                }
            }
        }

        /// <summary>
        /// Restores the scene's own markers on every Character that the override changed.
        /// </summary>
        public void ClearOverrideFloorMarkers()
        {
            Character[] characters = FindObjectsOfType<Character>();
            if (characters != null)
            {
                for (int i = 0; i < characters.Length; i++)
                {
                    characters[i].SetFloorMarkers(_leftMarker, _rearMarker, _frontMarker, ThreePointScaleObject, _perspectiveMap);
                }
            }
        }

        public void SetOverrideCameraExtents(CameraExtents overrideExtents)
        {
            _extentOverride = overrideExtents;
            // Reapplies the camera stops at once, so the new bounds take effect without waiting
            // for the camera to reattach.
            _followCamera.UpdateCameraStops(ActiveExtents.LowerLeftExtent.transform, ActiveExtents.UpperRightExtent.transform);
        }

        public void ClearOverrideExtents()
        {
            _extentOverride = null;
            // Falls back to the scene's own extents. This runs only when the camera is cached and
            // extents exist, so it is harmless before Start.
            if(_followCamera != null && ActiveExtents != null)
            _followCamera.UpdateCameraStops(ActiveExtents.LowerLeftExtent.transform, ActiveExtents.UpperRightExtent.transform);
        }

        /// <summary>
        /// Arrival runs the pending verb. An invalid destination drops it. Both handlers are tied
        /// to the leader's navigation agent.
        /// </summary>
        private void RegisterHeroStops()
        {
            CurrentHero.PolyNavAgent.OnDestinationReached += HeroMoveStopped;
            CurrentHero.PolyNavAgent.OnDestinationInvalid += HeroMoveCancelled;
        }

        /// <summary>
        /// The null check lets this run before any leader has been set.
        /// </summary>
        private void UnregisterHeroStops()
        {
            if (CurrentHero != null)
            {
                CurrentHero.PolyNavAgent.OnDestinationReached -= HeroMoveStopped;
                CurrentHero.PolyNavAgent.OnDestinationInvalid -= HeroMoveCancelled;
            }
        }

        public void AttachCamereaToHero()
        {
            _followCamera.ReleaseFromTarget();
            _followCamera.Attach(CurrentHero,
                ActiveExtents.LowerLeftExtent.transform,
                ActiveExtents.UpperRightExtent.transform);
        }

        public void ReleaseCameraFromHero()
        {
            _followCamera.ReleaseFromHero();
        }

        public void ReleaseCameraFromTarget()
        {
            _followCamera.ReleaseFromTarget();
        }
        
        /// <summary>
        /// Detaches the camera from the hero first, so hero movement does not pull the camera away
        /// during the pan.
        /// </summary>
        public void PanToTarget(GameObject panTarget, float panTime, Vector3 zoomOffset, float panCameraSize)
        {
            ReleaseCameraFromHero();
            _followCamera.PanToTarget(panTarget, panTime, zoomOffset, panCameraSize);
        }

        public void PanToHeroAndAttach(float panTime, Vector3 zoomOffset, float panCameraSize)
        {
            _followCamera.PanToTarget(CurrentHero.gameObject, panTime, zoomOffset, panCameraSize);
        }

        /// <summary>
        /// Makes the given hero the controlled leader. It moves the arrival handlers and the camera
        /// to that hero and applies the scene tint. A null hero releases the camera.
        /// </summary>
        private void UpdateCurrentHero(Hero hero)
        {
            if (_currentParty != null)
            {
                UnregisterHeroStops();
            }

            _currentParty.Leader = hero;

            if (hero == null)
            {
                if (_followCamera != null)
                {
                    _followCamera.Release();
                }

                UnregisterHeroStops();
            }
            else
            {
                if (_followCamera != null)
                {
                    _followCamera.Attach(CurrentHero, ActiveExtents.LowerLeftExtent.transform,
                        ActiveExtents.UpperRightExtent.transform);
                }

                RegisterHeroStops();

                // With no control counter, the first tint applies. With a counter, its current
                // value chooses the tint. With no tints, the party is reset to white.
                if (_heroTint != null && _heroTint.Length > 0)
                {
                    if (_heroColorControlCounter == null)
                    {
                        _currentParty.SetTint(_heroTint[0]);
                    }

                    else
                    {
                        SetHeroTintFromCounter(_gameManager._dynamicDataManager.CounterManager.GetCounterValue(_heroColorControlCounter));
                    }
                }
                else
                {
                    _currentParty.SetTint(Color.white);
                }
            }

            // The party is spawned and then hidden in scenes that must not show the hero, so party
            // state stays intact while nothing is visible.
            if (_hideHero)
            {
                _currentParty.Leader.gameObject.SetActive(false);
                foreach (Hero member in _currentParty.PartyMembers)
                {
                    member.gameObject.SetActive(false);
                }
            }
        }

        private void LateUpdate()
        {
            // Party movement is updated in LateUpdate, after every Update call this frame, so it
            // sees the positions set this frame.
            _currentParty.UpdateMovement();
        }

        /// <summary>
        /// Called for every counter change. The tint only changes when the changed counter is the
        /// hero color counter.
        /// </summary>
        private void UpdateHeroColor(CounterData counter, int value)
        {
            if (_heroColorControlCounter == counter && _heroTint != null && _heroTint.Length > 0)
            {
                SetHeroTintFromCounter(value);
            }
        }

        /// <summary>
        /// The index is clamped into the array. Example with three tints: -1 gives tint 0, 5 gives
        /// tint 2, and 1 gives tint 1.
        /// </summary>
        private void SetHeroTintFromCounter(int index)
        {
            var tint = Color.white;
                    
            if (index < 0)
            {
                tint = _heroTint[0];
            }
            else if (index >= _heroTint.Length)
            {
                tint = _heroTint[_heroTint.Length - 1];
            }
            else
            {
                tint = _heroTint[index];
            }
            
            _currentParty.SetTint(tint);
        }

        /// <summary>
        /// Raised by the leader's navigation agent on arrival, and completes a walk-to-verb.
        /// </summary>
        private void HeroMoveStopped()
        {
            DoPendingVerb();
        }

        /// <summary>
        /// When the walk cannot reach its goal, the verb is dropped so it will not fire on some
        /// later, unrelated arrival.
        /// </summary>
        private void HeroMoveCancelled()
        {
            _pendingVerb = null;
            _pendingTarget = null;
        }

        public void SetSceneInputEnabled(bool enabled)
        {
            _sceneInputEnabled = enabled;

            // Disabling input also leaves look mode, cancels targeting and clears the highlight
            // and selection, so no half-done interaction carries on while input is off.
            if (!_sceneInputEnabled)
            {
                ExitLookingMode();
                CancelTarget();

                ClearHighlights();
                ClearSelection(_selectedThing);
            }
        }
        
        /// <summary>
        /// Resets input state the same way as disabling input, but leaves input enabled.
        /// </summary>
        public void ClearPendingInput()
        {
            ExitLookingMode();
            CancelTarget();

            ClearHighlights();
            ClearSelection(_selectedThing);
        }


        public void TriggerHeroConversation()
        {
            if (HeroConversationData != null)
            {
                // Runs each visible verb in turn on the first follower's Interactable, the same
                // follower each time.
                for (int i = 0; i < HeroConversationData.Verbs.Length; i++)
                {
                    if (HeroConversationData.Verbs[i].IsVisible)
                    {
                        var conversationHero =
                            CurrentParty.GetAnyFollower().GetComponent<Interactable>();
                        DoVerb(conversationHero, HeroConversationData.Verbs[i]);
                    }
                }
            }
        }

        public void HighlightThing(AbstractInteractable thing)
        {
            if (!_sceneInputEnabled)
            {
                return;
            }

            if (_highlightedThing == thing)
            {
                return;
            }

            // A destroyed or missing object is ignored, using Unity's overloaded boolean check.
            if (!thing)
            {
                return;
            }
            // Make sure that if the thing being highlighted has all verbs not visible... 
            // That we early out instead of showing the CloseUpCursor or ExitCursor.
            // Fixes a common issue where a thing has no visible verbs yet the cursor still changes to the CloseUpCursor.
            if (thing.Verbs != null && thing.Verbs.Length > 0)
            {
                // Returns only when the last verb is reached and none was visible. Example: three
                // hidden verbs return at i equal to 2. A null or empty verb array skips this
                // check.
                for (int i = 0; i < thing.Verbs.Length; i++)
                {
                    if (thing.Verbs[i].IsVisible)
                    {
                        break;
                    }
                    else if (i == thing.Verbs.Length - 1)
                    {
                        return;
                    }
                }
            }


            // A close-up outcome takes priority over an exit outcome. If neither exists, the plain
            // hotspot cursor is shown.
            if (_cursor != null)
            {
                if (thing.HasCloseupOutcome)
                {
                    _cursor.CursorState = Cursor.State.Closeup;
                }
                else if (thing.HasExitOutcome)
                {
                    _cursor.CursorState = Cursor.State.Exit;
                }
                else
                {
                    _cursor.CursorState = Cursor.State.Hotspot;
                }

            }

            // A targeting verb may swap in its own cursor texture for this object. A null override
            // turns the texture override off.
            if (_targetingVerb != null)
            {
                Vector2 cursorPosOffset;
                _targetingVerb.GetHighlightCursorOverride(thing, out _cursorOverride, out cursorPosOffset);

                _cursor.SetTextureOverride(_cursorOverride != null, _cursorOverride);
            }

            _highlightedThing = thing;

            // An object is added to the stack once, in the order it was first highlighted.
            // Highlighting it again does not move it to the top.
            if (!_highlightedObjectsStack.Contains(_highlightedThing))
            {
                _highlightedObjectsStack.Add(_highlightedThing);
            }
        }

        /// <summary>
        /// The object leaves the stack either way. The cursor is reset only if it was the live
        /// highlight.
        /// </summary>
        public void ClearHighlight(AbstractInteractable thing)
        {
            if (_highlightedObjectsStack.Contains(thing))
            {
                _highlightedObjectsStack.Remove(thing);
            }
            
            if (_highlightedThing != thing)
            {
                return;
            }
            
            _highlightedThing = null;

            ClearCursorHoverState();

            // Example: hovering A then B gives stack [A, B]. Clearing B leaves [A], and A is
            // highlighted again.
            if (_highlightedObjectsStack.Count > 0)
            {
                HighlightThing(_highlightedObjectsStack[_highlightedObjectsStack.Count - 1]);
            }
        }

        public void ClearCursorHoverState()
        {
            if (_cursor != null)
            {
                _cursorOverride = null;
                _cursor.textureOverride = false;
                _cursor.CursorState = Cursor.State.Default;
            }
        }

        /// <summary>
        /// The stack is emptied before the clear, so ClearHighlight has nothing to fall back on and
        /// the cursor ends at the default.
        /// </summary>
        public void ClearHighlights()
        {
            _highlightedObjectsStack.Clear();
            ClearHighlight(_highlightedThing);
        }

        public void SelectThing(AbstractInteractable thing)
        {
            if (!_sceneInputEnabled)
            {
                return;
            }

            if (_selectedThing == thing)
            {
                return;
            }

            // In look mode a click runs the object's left-click default verb. Any selected
            // inventory or ability slot is then deselected, ending that item interaction.
            if (_lookingAtItem)
            {
                ExitLookingMode();
                DoVerb(thing, thing.LeftClickDefaultVerb);

                var currentInvSlot = AdventureCore.GameManager.instance.Hud.InventoryBar.CurrentlySelectedSlot;
                if (currentInvSlot)
                {
                    currentInvSlot.Deselected();
                }

                var currentAbilitySlot =
                    AdventureCore.GameManager.instance.Hud.AbilityBar.GetActiveSlot();
                
                if (currentAbilitySlot)
                {
                    currentAbilitySlot.Deselected();
                }
            }
            else if (_targetingVerb == null)
            {
                // An object that bypasses the menu runs its only verb straight away. No selection
                // is recorded and the HUD state does not change.
                if (thing.BypassMenu)
                {
                    DoVerb(thing, thing.OnlyVerb);
                    return;
                }
                
                // Objects that are not scene Interactables, such as HUD slots, run their
                // right-click default verb. Scene objects open the verb menu.
                if (!(thing is Interactable))
                {
                    ExitLookingMode();
                    DoVerb(thing, thing.RightClickDefaultVerb);
                }
                else
                {
                    _selectedThing = thing;
                    _hud.ChangeState(HudState.SceneVerbMenu);
                }
            }
            else
            {
                // A targeting verb walks the hero over first only for a scene Interactable that
                // the verb wants approached, and only when not zoomed. Otherwise the target is
                // passed at once. Either way, targeting mode then ends.
                if (thing != null && _targetingVerb.ShouldApproachTarget(thing) && !isZoomed && thing is Interactable)
                {
                    WalkAndTargetVerb((Interactable) thing, _targetingVerb);
                }
                else
                {
                    _targetingVerb.Target(thing);
                }

                CancelTarget();
            }
        }

        public void ClearSelection(AbstractInteractable thing)
        {
            if (_selectedThing == thing)
            {
                _selectedThing = null;
                _hud.ChangeState(HudState.Explore);
            }
        }

        /// <summary>
        /// Leaves targeting mode and clears the cursor's item state. The slot stored by DoVerb is
        /// deselected only when its exact type is InventorySlot or AbilitySlot, because GetType
        /// skips subclasses.
        /// </summary>
        public void CancelTarget()
        {
            _targetingVerb = null;
            ClearCursorHoverState();
            _cursor.CursorState = Cursor.State.Default;
            
            _cursor.ItemSelected = false; 

            if (currentlySelectedInvAbl)
            {
                if (currentlySelectedInvAbl.GetType() == typeof(InventorySlot))
                {
                    ((InventorySlot) currentlySelectedInvAbl).Deselected();
                }
                else if (currentlySelectedInvAbl.GetType() == typeof(AbilitySlot))
                {
                    ((AbilitySlot) currentlySelectedInvAbl).Deselected();
                }
            }
        }

        public void DoVerb(AbstractInteractable thing, Verb verb)
        {
            if (verb == null)
            {
                return;
            }

            // The first follower counts as the party's own member, so verbs on it run in place
            // instead of the hero walking to it.
            bool isFollower = false;
            if (CurrentParty.GetAnyFollower() != null)
            {
                var followerInteractable =
                    CurrentParty.GetAnyFollower().GetComponent<Interactable>();
                if (thing == followerInteractable)
                {
                    isFollower = true;
                }
            }
            
            // Only scene Interactables whose verb needs an approach walk there first, and never
            // while zoomed. Every other case engages the verb at once.
            if (thing is Interactable && verb.MustApproach && !isZoomed && !isFollower)
            {
                ClearSelection(thing);
                WalkAndDoVerb((Interactable) thing, verb);
            }
            else
            {
                // During targeting the selection is left alone. Otherwise the verb menu closes
                // through ClearSelection.
                if (_targetingVerb == null)
                {
                    ClearSelection(thing);
                }
                

                // Any verb except "Look" on an inventory or ability slot marks that slot as
                // selected and remembers it for CancelTarget. The type checks are exact matches.
                if (verb.Name != "Look")
                {
                    if (thing.GetType() == typeof(InventorySlot))
                    {
                        var invSlot = (InventorySlot) thing;
                        currentlySelectedInvAbl = invSlot;
                        invSlot.Selected();
                    }
                    else if (thing.GetType() == typeof(AbilitySlot))
                    {
                        var abilitySlot = (AbilitySlot) thing;
                        currentlySelectedInvAbl = abilitySlot;
                        abilitySlot.Selected();
                    }
                }

                verb.Engage(thing);
                VerbListener.Invoke(verb, thing);
            }
        }
        
        private void WalkAndDoVerb(Interactable thing, Verb verb)
        {
            // A moving NPC is stopped before the walk so it stays where the hero is heading.
            NPC npc = thing.GetComponent<NPC>();
            if (npc)
            {
                npc.StopMovement();
            }

            // Stored as an Engage-style pending verb. DoPendingVerb sends it to the object once
            // the hero arrives.
            _pendingVerb = verb;
            _pendingInteractable = thing;
            WalkTo(thing);
            VerbListener.Invoke(verb, thing);
        }

        private void WalkAndTargetVerb(Interactable thing, Verb verb)
        {
            // Stored as a Target-style pending verb, which DoPendingVerb checks first through
            // _pendingTarget.
            _pendingVerb = verb;
            _pendingTarget = thing;
            WalkTo(thing);
            VerbListener.Invoke(verb, thing);

            NPC npc = thing.GetComponent<NPC>();
            if (npc)
            {
                npc.StopMovement();
            }
        }

        private void WalkTo(Interactable thing)
        {
            // Without an interaction point, the party walks to the object's own position and the
            // follower lock state stays as it was.
            if(thing.InteractionPosition == null)
            {
                CurrentParty.WalkToPosition(thing.transform.position);
                return;
            }

            Vector3 targetPosition = thing.InteractionPosition.position;
            NPC npc = thing.GetComponent<NPC>();
            if (npc)
            {
                // For an NPC, the NPC picks the interaction spot from the hero's current position,
                // replacing the fixed interaction point.
                targetPosition = npc.GetBestInteractPos(CurrentHero.transform.position);
            }
            
            // Followers are sent to a set point when the object defines one. Otherwise they are
            // released to follow freely.
            if (thing.FollowerInteractPosition != null)
            {
                CurrentParty.LockFollowerMovement(thing.FollowerInteractPosition.position);
            }
            else
            {
                CurrentParty.UnlockFollowerMovement();
            }
            
            CurrentParty.WalkToPosition(targetPosition);
        }

        public void DoPendingVerb()
        {
            // Example: the hero walks to an NPC to use an item on it. On arrival the NPC turns to
            // the hero, the conversation zoom offset is set, the hero faces the NPC, and then the
            // verb's Target runs.
            if (_pendingVerb != null)
            {
                if (_pendingTarget)
                {
                    NPC npc = _pendingTarget.GetComponent<NPC>();
                    if (npc)
                    {
                        npc.TurnToFace(CurrentHero.transform.position);
                        _hud.SetConvoZoomOffset(npc.ConvoZoomOffset);
                    }

                    CurrentHero.FaceTarget(_pendingTarget);
                    _pendingVerb.Target(_pendingTarget);
                    _pendingTarget = null;
                }
                else
                {
                    // For an engage-style verb, facing happens only when an object was stored.
                    // Engage is then called with that object.
                    if (_pendingInteractable != null)
                    {
                        NPC npc = _pendingInteractable.GetComponent<NPC>();
                        if (npc)
                        {
                            npc.TurnToFace(CurrentHero.transform.position);
                            _hud.SetConvoZoomOffset(npc.ConvoZoomOffset);
                        }
                        
                        CurrentHero.FaceTarget(_pendingInteractable);
                    }
                    _pendingVerb.Engage(_pendingInteractable);
                }

                // Clearing the selection and the pending verb keeps a later arrival from running
                // the verb a second time.
                _selectedThing = null;
                _pendingVerb = null;
            }
        }

        /// <summary>
        /// Enters the mode SelectThing uses to send the next click to this verb. The hover cursor
        /// is cleared and the HUD moves to its Target state.
        /// </summary>
        public void EnterTargetingMode(Verb verb)
        {
            _targetingVerb = verb;
            _cursor.ItemSelected = true;
            ClearCursorHoverState();
            _hud.ChangeState(HudState.Target);
        }

        private void EndTargetState()
        {
            _cursor.ItemSelected = true;
        }

        public void EnterLookingMode()
        {
            _lookingAtItem = true;
            _cursor.CursorState = Cursor.State.LookAtItem;
        }

        public void ExitLookingMode()
        {
            _lookingAtItem = false;
            _cursor.CursorState = Cursor.State.Default;
        }

        /// <summary>
        /// While targeting, the cursor is left alone so the item cursor stays on screen.
        /// </summary>
        public void ShowWalkable(bool walkable)
        {
            if (_targetingVerb == null)
            {
                if (walkable)
                {
                    _cursor.CursorState = Cursor.State.Walkable;
                }
                else if(!walkable)
                {
                    _cursor.CursorState = Cursor.State.Default;
                }
            }
        }

        /// <summary>
        /// Mediator between a change to a counter's value and the proper reaction to that change in the scene.
        /// </summary>
        /// <param name="counter">The counter whose value changed.</param>
        /// <param name="type">The type of event changing the value. (See <see cref="CounterChangedType"/>)</param>
        /// <param name="value">The new value of the counter.</param>
        public void OnCounterChanged(CounterData counter, CounterChangedType type, int value)
        {
            // Each outcome runs at most once per change, because of the else-if. The first branch
            // matches a shared change-type flag. The second matches a wrapper watching for the
            // exact new value.
            if (_counterChangeOutcomeDict.TryGetValue(counter, out var outcomes))
            {
                foreach (var outcomeWrapper in outcomes)
                {
                    if ((outcomeWrapper.ChangeType & type) > 0 && outcomeWrapper.Condition.IsSatisfied)
                    {
                        outcomeWrapper.Outcome.RunSequence();
                    }
                    else if((type & CounterChangedType.Any) > 0 && (outcomeWrapper.ChangeType & CounterChangedType.Value) > 0 && outcomeWrapper.Value == value && outcomeWrapper.Condition.IsSatisfied)
                    {
                        outcomeWrapper.Outcome.RunSequence();
                    }
                }
            }

            // Events only check the change-type flags. They have no condition and no value match.
            if (_counterChangeEventDict.TryGetValue(counter, out var events))
            {
                foreach (var eventWrapper in events)
                {
                    if ((eventWrapper.ChangeType & type) > 0)
                    {
                        eventWrapper.Event.Invoke();
                    }
                }
            }
            
            // Notify any listeners that may be active.
            NotifyCounterListeners(counter, value);
            // Listeners are notified after the outcomes and events have run. The hero tint is
            // updated last.
            UpdateHeroColor(counter, value);
        }

        /// <summary>
        /// Resets a counter's value to 0.
        /// </summary>
        /// <param name="counter">The counter to reset.</param>
        public void ResetCounter(CounterData counter)
        {
            // World-scoped counters live in the global counter manager. Any other scope belongs to
            // the current party leader's counter manager.
            if(counter.DataScope == DataScope.World)
            { 
                _gameManager._dynamicDataManager.CounterManager.ResetCounter(counter);
            }
            else
            {
                _gameManager._dynamicDataManager.CurrentParty.PartyLeader.CounterManager.ResetCounter(counter);
            }
        }

        /// <summary>
        /// Sets a counter's value to the specified value.
        /// </summary>
        /// <param name="counter">The counter to set.</param>
        /// <param name="value">The value to set the counter to.</param>
        public void SetCounterValue(CounterData counter, int value)
        {
            // Routed by scope in the same way as ResetCounter, so a non-world counter changes with
            // the leader.
            if (counter.DataScope == DataScope.World)
            {
                _gameManager._dynamicDataManager.CounterManager.SetCounterValue(counter, value);
            }
            else
            {
                _gameManager._dynamicDataManager.CurrentParty.PartyLeader.CounterManager.SetCounterValue(counter, value);
            }
        }

        /// <summary>
        /// Increments through the counter manager chosen by scope, world or current leader.
        /// </summary>
        public void IncrementCounterValue(CounterData _counter)
        {
            if (_counter.DataScope == DataScope.World)
            {
                _gameManager._dynamicDataManager.CounterManager.IncrementCounter(_counter);
            }
            else
            {
                _gameManager._dynamicDataManager.CurrentParty.PartyLeader.CounterManager.IncrementCounter(_counter);
            }
        }

        /// <summary>
        /// Decrements through the counter manager chosen by scope, world or current leader.
        /// </summary>
        public void DecrementCounterValue(CounterData _counter)
        {
            if (_counter.DataScope == DataScope.World)
            {
                _gameManager._dynamicDataManager.CounterManager.DecrementCounter(_counter);
            }
            else
            {
                _gameManager._dynamicDataManager.CurrentParty.PartyLeader.CounterManager.DecrementCounter(_counter);
            }
        }

        /// <summary>
        /// Gets a specific counter's value.
        /// </summary>
        /// <param name="counter">The counter whose value to get.</param>
        /// <returns>An integer representing the value of the counter.</returns>
        public int GetCounterValue(CounterData counter)
        {
            // A missing counter reads as 0, so optional counter fields can be passed in without a
            // check.
            if (counter == null)
            {
                return 0;
            }
            
            if (counter.DataScope == DataScope.World)
            {
                return GameManager._dynamicDataManager.CounterManager.GetCounterValue(counter);
            }

            return GameManager._dynamicDataManager.CurrentParty.PartyLeader.CounterManager.GetCounterValue(counter);
        }

        /// <summary>
        /// Gets the set of all counter listeners, creating it if it does not exist already.
        /// </summary>
        /// <param name="counter">The counter whose listeners to get.</param>
        /// <returns>A set of all listeners registered to the given counter.</returns>
        private HashSet<ICounterListener> GetListenersForCounter(CounterData counter)
        {
            // The set is created on first use. Even unregistering adds an empty set for a counter
            // that has none.
            if (!_counterListeners.TryGetValue(counter, out var set))
            {
                set = _counterListeners[counter] = new HashSet<ICounterListener>();
            }

            return set;
        }

        /// <summary>
        /// Add a counter listener to the list of counter listeners.
        /// </summary>
        /// <param name="counter">The counter to which to listen.</param>
        /// <param name="listener">The listener to add.</param>
        public void RegisterCounterListener(CounterData counter, ICounterListener listener)
        {
            GetListenersForCounter(counter).Add(listener);
        }

        /// <summary>
        /// Remove a counter listener from the list of counter listeners.
        /// </summary>
        /// <param name="counter">The counter to which the listener is listening.</param>
        /// <param name="listener">The listener to remove.</param>
        public void UnregisterCounterListener(CounterData counter, ICounterListener listener)
        {
            GetListenersForCounter(counter).Remove(listener);
        }

        /// <summary>
        /// Alert all listeners to the given counter of a change in the counter's value.
        /// </summary>
        /// <param name="counter">The counter whose value changed.</param>
        /// <param name="newValue">The counter's new value.</param>
        private void NotifyCounterListeners(CounterData counter, int newValue)
        {
            if (_counterListeners.TryGetValue(counter, out var listeners))
            {
                /* We make a copy because the list is likely to change during the iteration of calling CounterChanged()
                 * for each of the listeners. (CounterChanged() could trigger an outcome, which could trigger anything,
                 * such as NPCs entering/leaving.)
                 */
                foreach (var listener in new List<ICounterListener>(listeners))
                {
                    listener.CounterChanged(counter, newValue);
                }
            }
        }

        /// <summary>
        /// Every interactable is recorded. Only those with a TargetId are also grouped for id
        /// lookups.
        /// </summary>
        public void RegisterTarget(Interactable target)
        {
            _sceneInteractables.Add(target);
            if (target.TargetId == null)
            {
                return;
            }

            HashSet<Interactable> candidats;
            if (_targets.ContainsKey(target.TargetId))
            {
                candidats = _targets[target.TargetId];
            }
            else
            {
                candidats = new HashSet<Interactable>();
                _targets[target.TargetId] = candidats;
            }

            candidats.Add(target);
        }

        public void UnregisterTarget(Interactable target)
        {
            _sceneInteractables.Remove(target);
            if (target.TargetId == null)
            {
                return;
            }

            // A target whose id was never grouped needs nothing more once it leaves the scene
            // list.
            if (!_targets.ContainsKey(target.TargetId))
            {
                return;
            }

            var candidats = _targets[target.TargetId];

            candidats.Remove(target);
            // The id's entry is removed once its set is empty, so the dictionary never holds empty
            // groups.
            if (candidats.Count < 1)
            {
                _targets.Remove(target.TargetId);
            }
        }

        public void ClearPendingVerb()
        {
            _pendingVerb = null;
        }

        public void PlayWorldSound(AudioClip _clip)
        {
            _gameManager.PlayWorldSound(_clip);
        }

        public void StopWorldSound(AudioClip _clip)
        {
            _gameManager.StopWorldSound(_clip);
        }

        public void PlayLoopedSound(AudioClip _clip)
        {
            _gameManager.PlayLoopedSound(_clip);
        }

        /// <summary>
        /// Plays the AudioSource on every object registered under this id at the given volume.
        /// Objects without a source are skipped. An unknown id does nothing.
        /// </summary>
        public void PlayTargetSound(TargetId targetId, float volume)
        {
            if (!_targets.ContainsKey(targetId))
            {
                return;
            }

            foreach (var candidate in _targets[targetId])
            {
                var audio = candidate.GetComponent<AudioSource>();
                if (audio != null)
                {
                    audio.volume = volume;
                    audio.Play();
                }
            }
        }

        public void ResumeMusic()
        {
            AdventureCore.GameManager.instance.MusicManager.ResumeMusic();
        }
        
        /// <summary>
        /// A second zoom is ignored only after the first has reached SetCurrentZoomTarget, because
        /// isZoomed depends on currentZoomTarget.
        /// </summary>
        public void ZoomToTarget(ZoomTarget target, Action OnComplete = null)
        {
            if (isZoomed)
            {
                return;
            }

            OnZoomComplete = OnComplete;
            // The HUD state is captured before it may be hidden, so FinishResetZoom can restore
            // what the player had.
            _preZoomHudHidden = _hud.IsHidden;

            if (target.ShowHUD == false)
            {
                _hud.HideHUDComplete();
            }

            _zoomCamera.ZoomIn(target);
        }
        
        public void AttemptToUnzoom()
        {
            // Any condition object on the target blocks the unzoom, whatever its state.
            var condition = currentZoomTarget.ConditionPreventingReturn;
            
            if (condition != null)
            {
                return;
            }
            
            ResetCurrentZoomTarget();
        }

        /// <summary>
        /// Makes the target current. Enter counters are incremented before the zoom-in outcome
        /// runs, so the outcome sees the updated values.
        /// </summary>
        public void SetCurrentZoomTarget(ZoomTarget newTarget)
        {
            currentZoomTarget = newTarget;
            currentZoomTarget.IncrementEnterCounters();
            if (newTarget.OnZoomInOutcome != null)
            {
                newTarget.OnZoomInOutcome.RunSequence();
            }
            // With the main camera and its raycaster off, the close-up camera renders and scene
            // clicks stop reaching the scene behind it.
            _followCamera.Camera.enabled = false;
            _followCamera.MainRaycaster.enabled = false;

            GameManager.instance.CloseupCamera.gameObject.SetActive(true);
            currentZoomTarget.BlurIn(OnZoomComplete);
            OnZoomComplete = null;
            if (newTarget.ShowBackButton)
            {
                _gameManager.Hud.EnableBackButton(null);
            }

            if (newTarget.HideEnvironment)
            {
                _environmentRoot.SetActive(false);
            }
            
            // Unpausing here lets the hero move again inside the close-up.
            CurrentHero.UnPauseMovement();
        }

        /// <summary>
        /// Runs the zoom-out outcome and decrements the exit counters before the blur-out starts.
        /// The camera state is restored in FinishResetZoom once the blur ends.
        /// </summary>
        public void ResetCurrentZoomTarget()
        {
            if (currentZoomTarget.OnZoomOutOutcome != null)
            {
                currentZoomTarget.OnZoomOutOutcome.RunSequence();
            }

            _gameManager.Hud.DisableBackButton();
            currentZoomTarget.DecrementExitCounters();
            currentZoomTarget.BlurOut(FinishResetZoom);
        }

        /// <summary>
        /// Callback from BlurOut. It puts the HUD, cameras, raycaster and environment back as they
        /// were before the zoom, then clears the current target so isZoomed is false again.
        /// </summary>
        private void FinishResetZoom()
        {
            if (_preZoomHudHidden)
            {
                _hud.HideHUD();
            }
            else
            {
                _hud.ShowHUD();
            }

            GameManager.instance.CloseupCamera.gameObject.SetActive(false);
            GameManager.instance.CloseupCamera.StopBlur();
            currentZoomTarget = null;
            _followCamera.Camera.enabled = true;
            _followCamera.MainRaycaster.enabled = true;
            _environmentRoot.SetActive(true);
            _zoomCamera.ZoomOut();
        }

        /// <summary>
        /// Raises the scene-end event and clears the singleton, so later code finds no active scene
        /// manager.
        /// </summary>
        public void Cleanup()
        {
            OnSceneEnd.Invoke();
            instance = null;
        }

        /// <summary>
        /// Sets the hover cursor again for the object still highlighted, using the same priority as
        /// HighlightThing: close-up, then exit, then hotspot.
        /// </summary>
        public void ResetHighlightCursor()
        {
            if (_highlightedThing != null)
            {
                if (_highlightedThing.HasCloseupOutcome)
                {
                    _cursor.CursorState = Cursor.State.Closeup;
                }
                else if (_highlightedThing.HasExitOutcome)
                {
                    _cursor.CursorState = Cursor.State.Exit;
                }
                else
                {
                    _cursor.CursorState = Cursor.State.Hotspot;
                }
            }
        }

        public void ExitSceneCleanup()
        {
            if (isZoomed)
            {
                if (_remainZoomedOnSceneSwitch)
                {
                    _gameManager.Hud.DisableBackButton();
                    _followCamera.Camera.enabled = true;
                    _zoomCamera.StopBlur();
                    ResetCounter(currentZoomTarget.ZoomedSaveCounter);
                }
                else
                {
                    AttemptToUnzoom();
                }
            }

            // The flag is reset on every exit, so it only applies to a single scene switch.
            _remainZoomedOnSceneSwitch = false;
            OnSceneEnd.Invoke();
        }

        public void StopMovement()
        {
            if (CurrentHero != null)
            {
                CurrentHero.StopMovement();
            }
        }

        /// <summary>
        /// Pause and unpause are separate from FreezeAllMovement and UnFreezeAllMovement. The
        /// difference lies in Hero's implementation.
        /// </summary>
        public void FreezeHero()
        {
            if (CurrentHero != null)
            {
                CurrentHero.PauseMovement();
            }
        }

        public void UnfreezeHero()
        {
            if (CurrentHero != null)
            {
                CurrentHero.UnPauseMovement();
            }
        }

        public void FreezeHeroComplete()
        {
            if (CurrentHero != null)
            {
                CurrentHero.FreezeAllMovement();
            }
        }

        public void UnFreezeHeroComplete()
        {
            if (CurrentHero != null)
            {
                CurrentHero.UnFreezeAllMovement();
            }
        }

        /// <summary>
        /// Registers a running outcome, so HasPendingOutcomes reports true until
        /// RemovePendingOutcome takes it out.
        /// </summary>
        public void AddPendingOutcome(OutcomeBase activeOutcome)
        {
            _activeOutcomes.Add(activeOutcome);
        }

        public void RemovePendingOutcome(OutcomeBase outcomeToRemove)
        {
            // Removing an outcome that is not in the list does nothing.
            if (_activeOutcomes.Contains(outcomeToRemove))
            {
                _activeOutcomes.Remove(outcomeToRemove);
            }
        }

        public bool HasPendingOutcomes()
        {
            return _activeOutcomes.Count > 0;
        }

        /// <summary>
        /// A concrete subclass so the two-argument UnityEvent can be created and serialized. Used
        /// for VerbListener.
        /// </summary>
        public class VerbListenerEvent : UnityEvent<Verb, AbstractInteractable>
        {
        }
    }
}
