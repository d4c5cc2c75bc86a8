/*
 * Runs the game's HUD as a state machine keyed by HudState: Awake fills a table of StateDetail
 * records, and ChangeState uses them to toggle the click catcher and the modal shield, run the old
 * state's End callback and then the new state's Start callback, and record the new state. Text
 * messages go through a queue. QueueMessages adds a batch and ties its outcome to the running
 * count of queued messages, StartMessage and AdvanceMessage dequeue and display them, and the
 * outcome finishes once its batch's last message is dismissed. Conversations begin with
 * ShowConversation, which sets the current conversation before entering the Conversation state.
 * StartConversation creates or reuses a conversation UI, and EndConversation winds it down in a
 * coroutine over several frames. Update polls the mouse and keyboard each frame according to the
 * current state, then handles Escape (pause menu), F2 and F9 in the states that fall through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AdventureCore
{
    public class Hud : MonoBehaviour
    {
        /// <summary>
        /// Last value accepted by UpdateHUD; it starts at 0, so calling UpdateHUD(0) before any
        /// other value raises no event.
        /// </summary>
        private int currentSpriteSetting;

        public int CurrentSpriteSetting => currentSpriteSetting;

        /// <summary>
        /// Invoked by UpdateHUD before currentSpriteSetting is stored, so a handler that reads
        /// CurrentSpriteSetting still sees the previous value.
        /// </summary>
        public OnHUDChanged HUDChange;

        public void SubscribeHUDChange(OnHUDChanged _functionToCall)
        {
            HUDChange += _functionToCall;

        }

        public void UnsubscribeHUDChange(OnHUDChanged _functionToCall)
        {
            HUDChange -= _functionToCall;

        }

        /// <summary>
        /// Fires HUDChange only when the value differs from the stored one. Example: stored 0,
        /// UpdateHUD(2) invokes handlers with 2 and then stores 2; a second UpdateHUD(2) does
        /// nothing.
        /// </summary>
        public void UpdateHUD(int _hudChange)
        {
            if (_hudChange != currentSpriteSetting)
            {
                if (HUDChange != null)
                {
                    HUDChange(_hudChange);
                }

                currentSpriteSetting = _hudChange;
            }

        }

        /// <summary>
        /// One record per HUD state, built in Awake. ChangeState compares the two shield flags
        /// between the old and new records and calls End on the old one and Start on the new one;
        /// either callback may be null.
        /// </summary>
        public class StateDetail
        {
            public bool AcceptNavEvents;
            public bool CursorEnabled;
            public bool CursorLocked;
            public bool UseModalShield;
            public bool UseClickShield;
            public Action Start;
            public Action End;

            public StateDetail(bool acceptNavEvents, bool cursorEnabled, bool cursorLocked, bool useModalShield, bool useClickShield, Action start, Action end)
            {
                AcceptNavEvents = acceptNavEvents;
                CursorEnabled = cursorEnabled;
                CursorLocked = cursorLocked;
                UseModalShield = useModalShield;
                UseClickShield = useClickShield;
                Start = start;
                End = end;
            }
        }

        /// <summary>
        /// Indexed by (int)HudState and filled in Awake. If the slot for either the current or the
        /// requested state is null, ChangeState returns without doing anything.
        /// </summary>
        private readonly StateDetail[] _stateDetails = new StateDetail[15];

        [SerializeField]
        private float _transitionTime = 0.25f;

        /// <summary>
        /// Optional; when assigned, it is incremented each time the Message state starts.
        /// </summary>
        [SerializeField] private CounterData _messageDisplayCounter;

        [SerializeField]
        private DebugSearchMenu _debugMenu;

        public DebugCameraMenu DebugCameraMenu;
        public ConversationUi DefaultConversationUI;

        [SerializeField]
        private PauseMenu _pauseMenu;
        
        /// <summary>
        /// Checked by StartPauseMenu; when true, a pause request neither shows the menu nor changes
        /// Time.timeScale.
        /// </summary>
        [NonSerialized]
        public bool disablePauseMenu = false;

        [SerializeField]
        private NameBox _nameBox;

        [SerializeField]
        private MessageBox _messageBox;

        [SerializeField]
        private RadialMenu _radialMenu;

        [SerializeField]
        private InventoryBar _inventoryBar;

        [SerializeField]
        private AbilityBar _abilityBar;

        [SerializeField]
        private DeviceSlot _deviceSlot;

        [SerializeField]
        private Image _hintButton;

        [SerializeField]
        private Image _pauseMenuButton;

        [SerializeField]
        private RectTransform _titleSafe;

        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private Button _showUIButton;

        [SerializeField]
        private HeroPortraitBar _heroPortraitBar;
    
        [SerializeField]
        private OptionsDialog _optionsDialog;

        [SerializeField]
        private ExitVerifyDialog _exitVerifyDialog;

        [SerializeField]
        private SaveGameDialog _saveGameDialog;

        public LoadGameDialog LoadGameDialog;

        [SerializeField]
        private GameObject _gamePadSaveGameDialog;

        [SerializeField]
        private GameObject NameInputPrefab;

        /// <summary>
        /// Set by ShowNameEntryDialog; while in the Dialog state, Escape calls OnSave on it before
        /// returning to Explore.
        /// </summary>
        private NameInputDialog _NameInputDialog;

        private readonly Queue<string> _messageQueue = new Queue<string>();
        // finish outcomes by the number of the batch's last message, counted over all messages queued
        private readonly Dictionary<int, OutcomeActionBase> _finishOutcomes = new Dictionary<int, OutcomeActionBase>();
        /// <summary>
        /// Running total of messages ever queued, never reset here; each batch's finish outcome is
        /// keyed by this total just after the batch is added.
        /// </summary>
        private int _messagesQueued;
        /// <summary>
        /// Running total of messages dequeued. When it reaches a key in _finishOutcomes, that
        /// batch's outcome becomes _finishOutcome. Example: batch A of 2 and batch B of 3 give keys
        /// 2 and 5, so A's outcome attaches as its second message appears.
        /// </summary>
        private int _messagesShown;

        public InventoryBar InventoryBar => this._inventoryBar;
        public AbilityBar AbilityBar => this._abilityBar;

        [SerializeField]
        private ClickCatcher _clickCatcher;

        [SerializeField]
        private Image _modalShield;

        [SerializeField]
        private TutorialSpawner _tutorialSpawner;

        public ChalkboardManager _chalkboardManager;
        public PopupZoomManager _popupZoomManager;

        public Transform ConversationParent;

        [SerializeField]
        private GameObject _portraitClickyHighlight;

        public ChittrHandler ChittrHandle;

        /// <summary>
        /// Starts at the enum's default value. ChangeState assigns it only after the End and Start
        /// callbacks, so those callbacks still see the previous state.
        /// </summary>
        public HudState State { get; private set; }

        public bool ExitToMainMenu
        {
            get { return this._exitToMainMenu; }
            set { this._exitToMainMenu = value; }
        }

        public bool IsShowingMessage => State == HudState.Message;

        /// <summary>
        /// OnConversationStart fires in StartConversation once the UI exists; OnConversationEnd
        /// fires at the start of the end coroutine, before the wait.
        /// </summary>
        [HideInInspector] public Action OnConversationStart;
        [HideInInspector] public Action OnConversationEnd;
        [HideInInspector] public Action<ConversationLine> OnConversationAdvance;

        /// <summary>
        /// Set to the verb menu's target by StartVerbMenu and cleared by EndVerbMenu; OnClickAway
        /// uses it to clear the scene selection.
        /// </summary>
        private AbstractInteractable _interactingWith;
        /// <summary>
        /// Outcome of the batch whose last message is on screen. Confirm and Cancel mark it, and
        /// AdvanceMessage clears it before calling OnActionFinished, so it finishes once.
        /// </summary>
        private OutcomeActionBase _finishOutcome;
        private bool _exitToMainMenu;
        /// <summary>
        /// Shown by StartDialog and hidden by EndDialog; ShowDialog and ShowPopupDialog store the
        /// dialog's Transform here.
        /// </summary>
        private Component _currentDialog;
        /// <summary>
        /// Non-null from ShowConversation until the start of EndConversationInternal; while set,
        /// ShowConversation rejects another conversation.
        /// </summary>
        private Conversation _currentConversation;
        /// <summary>
        /// Created lazily by StartConversation and reused by later conversations until it is
        /// released or destroyed.
        /// </summary>
        private ConversationUi _activeConversationUi;
        /// <summary>
        /// Name of the scene owning the active SceneManager when the UI was created;
        /// DestroyConvoOnSceneChange compares against it.
        /// </summary>
        private string _activeConversationSceneOwner;
        private Vector3 _convoZoomOffset;
        /// <summary>
        /// Reset by ChangeState and incremented every Update. Message and PopupZoom input counts
        /// only after more than 3 frames, so the press that opened the state does not also close
        /// it.
        /// </summary>
        private int _framesSinceStateSwap;

        public TrialWindow CourtRecordTemplate;
        public Transform CourtRecordParent;
        public TrialButtons CourtTrialButtons;
        /// <summary>
        /// Instantiated from CourtRecordTemplate on the first Show or Restore call, then reused.
        /// </summary>
        private TrialWindow _courtRecord;
        public ScreenVFXManager ScreenVFX;

        /// <summary>
        /// The canvas's world camera, used to map the mouse position into HUD space for the radial
        /// menu.
        /// </summary>
        private Camera _hudCam;

        /// <summary>
        /// Hides the message box and radial menu, turns off navigation events, and builds the state
        /// table that ChangeState depends on. Because Awake runs before OnEnable, the table is
        /// filled when OnEnable calls ChangeState.
        /// </summary>
        private void Awake()
        {
            _messageBox.gameObject.SetActive(false);
            _radialMenu.gameObject.SetActive(false);

            _hudCam = GetComponent<Canvas>().worldCamera;

            _showUIButton.gameObject.SetActive(false);

            // No EventSystem may exist yet when the HUD wakes.
            if (EventSystem.current != null)
            {
                EventSystem.current.sendNavigationEvents = false;
            }

            // Arguments are: accept navigation events, cursor enabled, cursor locked, modal
            // shield, click shield, start callback, end callback.
            _stateDetails[(int)HudState.Start] = new StateDetail(true, false, true, false, false, null, null);
            _stateDetails[(int)HudState.Explore] = new StateDetail(false, true, false, false, false, null, null);
            _stateDetails[(int)HudState.Target] = new StateDetail(false, true, false, false, false, null, null);
            _stateDetails[(int)HudState.InventoryTarget] =
                new StateDetail(true, false, false, false, false, StartInventoryTarget, EndInventoryTarget);
            _stateDetails[(int)HudState.Verb] = new StateDetail(false, true, false, false, false, null, null);
            // VerbMenu, Message and PopupZoom are the entries with the click shield set, and
            // Dialog is the one with the modal shield set.
            _stateDetails[(int)HudState.VerbMenu] =
                new StateDetail(true, true, true, false, true, StartVerbMenu, EndVerbMenu);
            _stateDetails[(int)HudState.Message] =
                new StateDetail(false, false, false, false, true, StartMessage, EndMessage);
            _stateDetails[(int)HudState.Inventory] =
                new StateDetail(true, false, false, false, false, StartInventory, EndInventory);
            _stateDetails[(int)HudState.Ability] =
                new StateDetail(true, false, false, false, false, StartAbility, EndAbility);
            _stateDetails[(int)HudState.MiniGame] = new StateDetail(false, true, false, false, false, null, null);
            _stateDetails[(int)HudState.Dialog] =
                new StateDetail(true, false, false, true, false, StartDialog, EndDialog);
            _stateDetails[(int)HudState.Conversation] =
                new StateDetail(true, false, false, false, false, StartConversation, EndConversation);
            _stateDetails[(int)HudState.Loading] = new StateDetail(false, false, true, false, false, null, null);
            _stateDetails[(int)HudState.Debug] = new StateDetail(true, false, false, false, false, StartDebugMenu, EndDebugMenu);
            _stateDetails[(int)HudState.PopupZoom] = new StateDetail(true, false, false, false, true, null, null);
        }

        /// <summary>
        /// Re-enters Message when messages are still pending, otherwise Explore.
        /// </summary>
        private void OnEnable()
        {
            ChangeState(_messageQueue.Count > 0 ? HudState.Message : HudState.Explore);
        }

        public void InitializeHeroView()
        {
            UpdateInventory();
            UpdateAbilities();
            UpdateDevices();
        }

        /// <summary>
        /// Adds a batch of messages and keys its outcome by the running total. Example: a total of
        /// 3 plus a batch of 2 gives 5, so the outcome attaches when the fifth message overall is
        /// shown. When already in Message, the new messages are appended and shown by later
        /// AdvanceMessage calls.
        /// </summary>
        public void QueueMessages(string[] messages, OutcomeActionBase outcome)
        {
            // An empty batch returns before the outcome is stored, so that outcome is never
            // attached.
            if (messages.Length == 0)
            {
                return;
            }
            _messagesQueued += messages.Length;
            _finishOutcomes[_messagesQueued] = outcome;

            foreach (string message in messages)
            {
                _messageQueue.Enqueue(message);
            }
            // The Start slot is non-null only after Awake; before that, messages just wait in the
            // queue until OnEnable enters Message.
            if (_stateDetails[(int)HudState.Start] != null && State != HudState.Message)
            {
                ChangeState(HudState.Message);
            }
        }

        /// <summary>
        /// There is no same-state check, so requesting the current state still runs its End and
        /// Start again, for example dequeuing another message. The old state's End runs before the
        /// new state's Start, so the radial menu closes before a message box opens.
        /// </summary>
        public void ChangeState(HudState newState)
        {
            Debug.Log("ChangeState " + State + " => " + newState);
            _framesSinceStateSwap = 0;

            var SM = SceneManager.instance;
            var old = _stateDetails[(int)State];
            var curr = _stateDetails[(int)newState];

            // if the state detail doesn't exist, skip this
            if (old == null || curr == null)
            {
                return;
            }

            // two different handling functions here so that click catcher doesn't get blocked
            if (old.UseClickShield != curr.UseClickShield)
            {
                _clickCatcher.gameObject.SetActive(curr.UseClickShield);
            }

            // The shield fades to 0.7 alpha on entry. On exit it fades to 0 and is deactivated
            // only when that fade completes.
            if (old.UseModalShield != curr.UseModalShield)
            {
                if (curr.UseModalShield)
                {
                    _modalShield.gameObject.SetActive(true);
                    // Cancelling first stops a fade-out still in flight from finishing and
                    // deactivating the shield just after it was turned back on.
                    LeanTween.cancel(_modalShield.gameObject);
                    LeanTween.alpha(_modalShield.transform as RectTransform, 0.7f, _transitionTime);
                }
                else
                {
                    LeanTween.cancel(_modalShield.gameObject);
                    LeanTween.alpha(_modalShield.transform as RectTransform, 0.00f, _transitionTime)
                        .setOnComplete(() => { _modalShield.gameObject.SetActive(false); });
                }
            }

            // clean-up function if there is one
            if (old.End != null)
                old.End();

            // startup function, if there is one
            if (curr.Start != null)
                curr.Start();

            // Hero movement resumes on entering Explore; the checks allow scenes with no
            // SceneManager or no current hero.
            if (SM && SM.CurrentHero && newState == HudState.Explore)
            {
                SM.CurrentHero.UnPauseMovement();
            }

            State = newState;
        }

        private void StartInventoryTarget()
        {
            _inventoryBar.InitializeSelection();
        }

        private void EndInventoryTarget()
        {

        }

        /// <summary>
        /// Targets the selected thing, or the highlighted thing if nothing is selected. The menu is
        /// placed at the mouse position and kept fully inside the HUD rect.
        /// </summary>
        private void StartVerbMenu()
        {
            AbstractInteractable targetedThing = SceneManager.instance.SelectedThing;

            if (targetedThing == null)
            {
                targetedThing = SceneManager.instance.HighlightedThing;
            }

            _radialMenu.SetVerbs(targetedThing);

            RectTransform rectTransform = this.transform as RectTransform;
            RectTransform parent = this.transform as RectTransform;

            // mouseX and mouseY hold half the HUD rect's width and height, which serve as the
            // clamp bounds.
            float mouseX = parent.rect.width * 0.5f;
            float mouseY = parent.rect.height * 0.5f;
            float menuHalfWidth = _radialMenu.Width * 0.5f;
            float menuHalfHeight = _radialMenu.Height * 0.5f;
            Vector2 _outPosition;
            var _mousePosition = (Vector2)Input.mousePosition;

            // Converts the mouse's screen position into the HUD's local space through the canvas
            // camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, _mousePosition, _hudCam, out _outPosition);

            // The range is symmetric about the rect's pivot. Example: HUD width 1920 and menu
            // width 400 give half widths 960 and 200, so x is clamped to [-760, 760].
            _outPosition.x = Mathf.Clamp(_outPosition.x, menuHalfWidth - mouseX, mouseX - menuHalfWidth);
            _outPosition.y = Mathf.Clamp(_outPosition.y, menuHalfHeight - mouseY, mouseY - menuHalfHeight);

            _radialMenu.transform.GetComponent<RectTransform>().anchoredPosition = _outPosition;

            ShowElement(_radialMenu);

            // Recorded after the menu is shown so OnClickAway can clear this selection later.
            _interactingWith = targetedThing;
        }

        private void EndVerbMenu()
        {
            _radialMenu.Close();
            HideElement(_radialMenu);

            _interactingWith = null;
        }

        /// <summary>
        /// The menu is activated before Setup and Start run on it.
        /// </summary>
        private void StartDebugMenu()
        {
            ShowElement(_debugMenu);
            _debugMenu.Setup();
            _debugMenu.Start();
        }

        private void EndDebugMenu()
        {
            HideElement(_debugMenu);
        }

        public void ActivateChittr()
        {
            ChittrHandle.ChittrConvoManager.OnChittrShow();
            ChittrHandle.chittrCanvas.SetActive(true);
        }

        public void DeactivateChittr()
        {
            ChittrHandle.chittrCanvas.SetActive(false);
        }

        /// <summary>
        /// ShowNewMessage dequeues, so the queue must be non-empty on entry; both QueueMessages and
        /// OnEnable enter Message only with messages queued.
        /// </summary>
        private void StartMessage()
        {
            // Increment message counter if it exists
            if (_messageDisplayCounter)
            {
                SceneManager.instance.IncrementCounterValue(_messageDisplayCounter);
            }

            ShowNewMessage();
            ShowElement(_messageBox);
        }

        private void EndMessage()
        {
            HideElement(_messageBox);

            AbstractInteractable highlightedThing = SceneManager.instance.HighlightedThing;
        }

        private void StartInventory()
        {
            _inventoryBar.InitializeSelection();
        }

        private void EndInventory()
        {
        }

        /// <summary>
        /// Clears the UI selection, then starts ability selection from the device slot if it is
        /// interactable, otherwise with no starting selection.
        /// </summary>
        private void StartAbility()
        {
            Selectable ability = _deviceSlot.GetComponent<Selectable>();
            EventSystem.current.SetSelectedGameObject(null);

            if (ability.interactable)
            {
                _abilityBar.InitializeSelection(ability);
            }
            else
            {
                _abilityBar.InitializeSelection(null);
            }
        }

        private void EndAbility()
        {

        }

        /// <summary>
        /// Pausing is not a HudState: State stays as it was while Time.timeScale is 0.
        /// ShowElement's tweens ignore time scale, so the menu still animates in.
        /// </summary>
        private void StartPauseMenu()
        {
            if (!disablePauseMenu)
            {
                Time.timeScale = 0f;
                ShowElement(_pauseMenu);
                _pauseMenu.Prep();
            }
        }

        /// <summary>
        /// Sets Time.timeScale back to 1 whatever it was before pausing.
        /// </summary>
        private void EndPauseMenu()
        {
            HideElement(_pauseMenu);
            Time.timeScale = 1f;
        }

        private void StartDialog()
        {
            ShowElement(_currentDialog);
        }

        private void EndDialog()
        {
            HideElement(_currentDialog);
        }

        /// <summary>
        /// Without a current conversation this starts the end sequence instead. Otherwise it makes
        /// sure a UI exists, raises OnConversationStart, hides the HUD fixtures, freezes the hero,
        /// and hands the conversation and stored zoom offset to the UI.
        /// </summary>
        private void StartConversation()
        {
            if (_currentConversation == null)
            {
                EndConversation();
                return;
            }

            // An existing UI instance is reused, so the setup below and its event subscription
            // happen once per instance.
            if (_activeConversationUi == null)
            {
                var cacheScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                // While the HUD's own scene is active, any object created without a parent during
                // instantiation lands in that scene; the previous active scene is restored
                // afterwards.
                UnityEngine.SceneManagement.SceneManager.SetActiveScene(gameObject.scene);

                // The conversation's own UI comes first, then the scene's, then the default.
                if (_currentConversation.ConversationUIOverride != null)
                {
                    _activeConversationUi = Instantiate(_currentConversation.ConversationUIOverride, ConversationParent);
                }
                else if (SceneManager.instance.ConversationUIOverride != null)
                {
                    _activeConversationUi = Instantiate(SceneManager.instance.ConversationUIOverride, ConversationParent);
                }
                else
                {
                    _activeConversationUi = Instantiate(DefaultConversationUI, ConversationParent);
                }

                UnityEngine.SceneManagement.SceneManager.SetActiveScene(cacheScene);

                _activeConversationSceneOwner = SceneManager.instance.gameObject.scene.name;
                // Subscribed only when the instance is created, so a reused UI does not get
                // duplicate handlers.
                _activeConversationUi.OnConversationAdvance += ConversationAdvanced;
            }

            if (OnConversationStart != null) OnConversationStart();

            // In player-only conversations the hero turns toward any party follower.
            if (_currentConversation.IsPlayerOnly)
            {
                SceneManager.instance.CurrentHero.FaceTarget(SceneManager.instance.CurrentParty.GetAnyFollower());
            }

            if (_currentConversation.HasBeenPlayedCounter != null)
            {
                SceneManager.instance.IncrementCounterValue(_currentConversation.HasBeenPlayedCounter);
            }

            // Disable hud fixtures
            HideHUD();

            // Stop hero movement / actions if we're in a scene with a hero
            if (SceneManager.instance)
            {
                SceneManager.instance.StopMovement();
                SceneManager.instance.FreezeHero();
            }

            // The zoom offset comes from SetConvoZoomOffset and persists between conversations
            // until changed.
            _activeConversationUi.StartConversation(_currentConversation, _convoZoomOffset);
        }

        /// <summary>
        /// Teardown runs as a coroutine, so it finishes several frames after the state change.
        /// </summary>
        private void EndConversation()
        {
            StartCoroutine(EndConversationInternal());
        }

        private void ConversationAdvanced(ConversationLine nextLine)
        {
            if (OnConversationAdvance != null) OnConversationAdvance(nextLine);
        }
        
        /// <summary>
        /// Destroys the UI when there is no SceneManager or the current one belongs to a different
        /// scene than the one that created the UI.
        /// </summary>
        public void DestroyConvoOnSceneChange()
        {
            if (_activeConversationUi)
            {
                if (SceneManager.instance == null || SceneManager.instance.gameObject.scene.name != _activeConversationSceneOwner)
                {
                    Destroy(_activeConversationUi.gameObject);
                    _activeConversationUi = null;
                    _activeConversationSceneOwner = null;
                }
            }
        }

        /// <summary>
        /// Forwards a mouse click to the message box, then steps the queue. On the last message it
        /// first returns to Explore, so messages queued by the finishing outcome re-enter Message
        /// and are shown there. Example: batch of 2 with outcome X: the second message attaches X;
        /// the next click empties the queue, switches to Explore, then finishes X.
        /// </summary>
        public void AdvanceMessage()
        {
            // The click comes from the current frame's mouse state, so keyboard-triggered advances
            // do not reach the message box.
            if (Input.GetMouseButtonDown(0))
            {
                _messageBox.OnMouseClick();
            }
            // Captured before the outcome runs, because OnActionFinished may queue more messages.
            bool lastMessage = _messageQueue.Count <= 0;
            if (lastMessage)
            {
                ChangeState(HudState.Explore);
            }
            // Cleared before the call so that a nested advance triggered by the outcome does not
            // finish it twice.
            if (_finishOutcome != null)
            {
                OutcomeActionBase outcome = _finishOutcome;
                _finishOutcome = null;
                outcome.OnActionFinished();
            }
            // after the last message, messages its outcome queues were shown by the state change
            if (!lastMessage && _messageQueue.Count > 0)
            {
                ShowNewMessage();
            }
        }

        /// <summary>
        /// These only mark the pending outcome; they have no effect until a batch's last message
        /// has been shown.
        /// </summary>
        public void TriggerMessageBoxConfirm()
        {
            if (_finishOutcome != null)
            {
                _finishOutcome.SetConfirmChosen();
            }
        }

        public void TriggerMessageBoxCancel()
        {
            
            if (_finishOutcome != null)
            {
                _finishOutcome.SetCancelChosen();
            }
        }

        /// <summary>
        /// Dequeues the next message, counts it, and picks up the outcome of the batch that this
        /// message completes, if any.
        /// </summary>
        private void ShowNewMessage()
        {
            string message = _messageQueue.Dequeue();
            _messageBox.Text = message;
            _messagesShown++;
            // Each key is removed once used; keys are unique because the running total grows with
            // each non-empty batch.
            if (_finishOutcomes.ContainsKey(_messagesShown))
            {
                _finishOutcome = _finishOutcomes[_messagesShown];
                _finishOutcomes.Remove(_messagesShown);
            }
        }

        /// <summary>
        /// Enters the Dialog state, which brings in the modal shield and runs StartDialog on this
        /// dialog.
        /// </summary>
        public void ShowDialog(GameObject dialog)
        {
            EventSystem.current.SetSelectedGameObject(null);
            _currentDialog = dialog.transform;
            ChangeState(HudState.Dialog);
        }

        /// <summary>
        /// Shows the dialog without a state change, so the current state and its shields stay; it
        /// still replaces _currentDialog.
        /// </summary>
        public void ShowPopupDialog(GameObject dialog)
        {
            EventSystem.current.SetSelectedGameObject(null);
            _currentDialog = dialog.transform;
            StartDialog();
        }

        public void HidePopupDialog(Component dialog)
        {
            HideElement(dialog);
        }

        /// <summary>
        /// A second request while one is running logs an error and returns to Explore, which ends
        /// the running conversation; the new one is not started.
        /// </summary>
        public void ShowConversation(Conversation conversation)
        {
            if (_currentConversation != null)
            {
                Debug.LogError("Two conversations triggered: " + _currentConversation.ConvoId + "  and  " + conversation.ConvoId);
                ChangeState(HudState.Explore);
                return;
            }

            EventSystem.current.SetSelectedGameObject(null);
            _currentConversation = conversation;
            ChangeState(HudState.Conversation);
        }

        public void ShowSaveDialog()
        {
            ShowPopupDialog(_saveGameDialog.gameObject);
        }

        public void ShowLoadDialog()
        {
            ShowPopupDialog(LoadGameDialog.gameObject);
        }

        /// <summary>
        /// Creates a new dialog instance under the HUD on each call and shows it before SetUp fills
        /// it in.
        /// </summary>
        public void ShowNameEntryDialog(CounterData _namedCounter, NamedThing _namedThing, string title, string defaultText, string defaultName = "")
        {
            GameObject NameInput = GameObject.Instantiate(NameInputPrefab, this.transform);
            ShowDialog(NameInput);

            _NameInputDialog = NameInput.GetComponent<NameInputDialog>();
            _NameInputDialog.SetUp(_namedCounter, _namedThing, title, defaultText, defaultName);
        }

        public void ShowChalkboard()
        {
            _chalkboardManager.ShowChalkboard();
        }

        public void HideChalkboard()
        {
            _chalkboardManager.HideChalkboard();
        }

        /// <summary>
        /// Enters PopupZoom before the manager shows the target.
        /// </summary>
        public void ShowPopupZoom(PopupZoomTarget popupTarget)
        {
            ChangeState(HudState.PopupZoom);
            _popupZoomManager.ShowPopupZoom(popupTarget);
        }

        /// <summary>
        /// Only tells the manager to end the zoom; leaving the PopupZoom state is not done here.
        /// </summary>
        public void HidePopupZoom()
        {
            _popupZoomManager.EndPopupZoom();
        }

        public void OnClickAway()
        {
            if (_interactingWith != null)
            {
                SceneManager.instance.ClearSelection(_interactingWith);
            }
        }

        public void UpdateAbilities()
        {
            _abilityBar.UpdateAbilities();
        }

        /// <summary>
        /// Only the party leader's first device is shown; with no devices the slot is cleared.
        /// </summary>
        public void UpdateDevices()
        {
            if (GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Devices.Count > 0)
            {
                _deviceSlot.AssignValue(GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Devices[0]);
            }
            else
            {
                _deviceSlot.ClearValue();
            }
        }

        public void UpdateInventory()
        {
            _inventoryBar.UpdateInventory();
        }

        public void LoadChittrHistory()
        {
            ChittrHandle.ChittrConvoManager.ClearChittrHistory();
            ChittrHandle.ChittrConvoManager.LoadChittrConvoHistory();
            ChittrHandle.ChittrProfileShower.ShowDefaultProfile();
        }

        public void ClearChittrHistory()
        {
            ChittrHandle.ChittrConvoManager.ClearChittrHistory();
        }

        public void UpdatePortrait()
        {
            _heroPortraitBar.SetPortrait();
        }

        /// <summary>
        /// Each call adds the listener again; DisableBackButton removes all of them.
        /// </summary>
        public void EnableBackButton(UnityAction action)
        {
            _backButton.gameObject.SetActive(true);

            if (action != null)
            {
                _backButton.onClick.AddListener(action);
            }
        }
        
        public void DisableBackButton()
        {
            _backButton.gameObject.SetActive(false);
            _backButton.onClick.RemoveAllListeners();
        }


        public void UnlockHero(int heroIndex)
        {
            _heroPortraitBar.UnlockHero(heroIndex);
        }

        public void DisableHero(int heroIndex)
        {
            _heroPortraitBar.DisableHero(heroIndex);
        }

        public void SwitchToCharacter(int heroIndex)
        {
            _heroPortraitBar.SwitchToCharacter(heroIndex);
        }

        public void ForceSwitchToCharacter(int heroIndex)
        {
            _heroPortraitBar.ForceSwitchToCharacter(heroIndex);
        }

        public void SetHeroSwitchingDisabled(bool isDisabled)
        {
            _heroPortraitBar.DisableSwitching = isDisabled;
        }

        /// <summary>
        /// Disables pause menu during hard transitions or if hero movement is locked
        /// </summary>
        public void PopPauseMenu()
        {
            if (SceneWrangler.instance.IsFadeInProgress() || SceneWrangler.instance.IsSceneChangeInProgress())
            {
                return;
            }

            // Pausing is allowed from Explore or Target when the hero can move. Target is
            // cancelled first even if the pause is then refused.
            bool _allowFromState = false;
            if (State == HudState.Explore || State == HudState.Target)
            {
                if (State == HudState.Target)
                {
                    SceneManager.instance.CancelTarget();
                }

                _allowFromState = true;

                // A hero that cannot move blocks the pause; having no hero does not.
                if (SceneManager.instance.CurrentHero != null && !SceneManager.instance.CurrentHero.CanMove)
                {
                    _allowFromState = false;
                }
            }

            // The scene can allow pausing from any state, overriding the checks above.
            if (SceneManager.instance.AllowPauseAnytime)
            {
                _allowFromState = true;
            }

            if (_allowFromState)
            {
                StartPauseMenu();
            }
        }

        public bool IsPauseMenuActive()
        {
            return _pauseMenu.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Both start at 0, so the first Update always recomputes letterboxing.
        /// </summary>
        private float prevScreenHeight = 0;
        private float prevScreenWidth = 0;

        /// <summary>
        /// Handles letterboxing on resolution changes and then input for the current state.
        /// MiniGame, Message, PopupZoom and Dialog return early, so Escape, F2 and F9 are handled
        /// only in the other states.
        /// </summary>
        private void Update()
        {
            if (prevScreenHeight != Screen.height
                || prevScreenWidth != Screen.width)
            {
                prevScreenHeight = Screen.height;
                prevScreenWidth = Screen.width;
                VideoSettingsHelper.UpdateLetterboxing();
            }

            _framesSinceStateSwap++;
            // Returning here also skips the Escape, F2 and F9 handling below.
            if(State == HudState.MiniGame)
            {
                //do nothing. Only here for it to not updates hotkeys.
                return;
            }
            else if(State == HudState.Message || State == HudState.PopupZoom)
            {
                // Mouse, Space, Return and keypad Enter all count as advance.
                if(Input.GetMouseButtonDown(0) 
                    || Input.GetKeyDown(KeyCode.Space) 
                    || Input.GetKeyDown(KeyCode.Return) 
                    || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    if(_framesSinceStateSwap > 3)
                    {
                        if (State == HudState.Message)
                        {
                            AdvanceMessage();
                        }
                        else if (State == HudState.PopupZoom)
                        {
                            HidePopupZoom();
                        }
                    }
                }
                return;
            }
            else if(State == HudState.Dialog)
            {
                // Escape saves the name input if one was created, then leaves the dialog.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (_NameInputDialog != null)
                    {
                        _NameInputDialog.OnSave();
                    }
                    ChangeState(HudState.Explore);
                }
                return;
            }
            else if(State == HudState.Conversation)
            {
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                {
                    // Enter does not advance while the UI is showing a choice.
                    if (_activeConversationUi != null && !_activeConversationUi.IsDialogChoiceActive)
                    {
                        _activeConversationUi.OnAdvanceLineClick();
                    }
                }
            }
            else if (State == HudState.Explore)
            {
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                {
                    // In Explore, Enter advances an active Chittr conversation, if any.
                    if (ChittrHandle.ChittrConvoManager.GetActiveChittrConvo() != null)
                    {
                        ChittrHandle.ChittrConvoManager.OnAdvanceLineClick();
                    }
                }
            }

            // Escape is checked in this order: a playing movie blocks it, then it undoes a zoom,
            // then it closes options, load or save dialogs, then the pause menu itself, and
            // otherwise it asks to pause.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (SceneManager.instance != null)
                {
                    // Disable esc keyboard shortcut button if a movie is playing in the scene
                    if (SceneManager.instance.SceneMoviePlayer != null && SceneManager.instance.SceneMoviePlayer.IsPlaying)
                    {
                        return;
                    }

                    if (SceneManager.instance.isZoomed)
                    {
                        SceneManager.instance.AttemptToUnzoom();
                        return;
                    }
                }

                // The pause menu does not change State, so this branch runs from whatever state
                // was active when pausing.
                if (_pauseMenu.gameObject.activeSelf)
                {
                    if (_optionsDialog.gameObject.activeSelf)
                    {
                        _optionsDialog.OnClose();
                        return;
                    }
                    else if(LoadGameDialog.gameObject.activeSelf)
                    {
                        HidePopupDialog(LoadGameDialog);
                        ReturnToDefaultState();
                        return;
                    }
                    else if(_saveGameDialog.gameObject.activeSelf)
                    {
                        HidePopupDialog(_saveGameDialog);
                        ReturnToDefaultState();
                        return;
                    }

                    EndPauseMenu();
                    return;
                }
                else
                {
                    // PopPauseMenu also cancels Target, so the target is cancelled before the
                    // pause request.
                    if (State == HudState.Target)
                    {
                        SceneManager.instance.CancelTarget();
                    }

                    PopPauseMenu();
                }
            }

            // Quicksave fires on key down, quickload on key up.
            if(Input.GetKeyDown(KeyCode.F2))
            {
                GameManager.instance._saveManager.DoQuicksave();
            }

            if(Input.GetKeyUp(KeyCode.F9))
            {
                GameManager.instance._saveManager.DoQuickload();
            }
        }

        /// <summary>
        /// Activates the element, then scales it from 0 to 1 and fades its CanvasGroup to full
        /// alpha; the tweens ignore time scale, so they run while paused. The element is expected
        /// to have a CanvasGroup.
        /// </summary>
        private void ShowElement(Component component)
        {
            var go = component.gameObject;

            go.SetActive(true);

            LeanTween.cancel(go);
            // Scale is reset to zero so each show starts from nothing, even if a hide was still in
            // progress.
            component.transform.localScale = new Vector3(0f, 0f, 0f);
            LeanTween.scale(go, Vector3.one, _transitionTime).setIgnoreTimeScale(true);
            LeanTween.alphaCanvas(component.GetComponent<CanvasGroup>(), 1f, _transitionTime).setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Returns quietly for a missing or destroyed component. The object is deactivated only
        /// when the fade-out completes.
        /// </summary>
        private void HideElement(Component component)
        {
            if (!component)
            {
                return;
            }

            if (!component.gameObject)
            {
                return;
            }

            var contextgo = component.gameObject;

            // Cancelling stops a running show tween from fighting the hide.
            LeanTween.cancel(contextgo);
            LeanTween.scale(contextgo, Vector3.zero, .25f).setIgnoreTimeScale(true);
            LeanTween.alphaCanvas(component.GetComponent<CanvasGroup>(), 0f, .25f).setOnComplete(() =>
            {
                contextgo.SetActive(false);
            }).setIgnoreTimeScale(true);

        }

        /// <summary>
        /// Closes the pause menu if it is open, leaving State as it is; otherwise returns to
        /// Explore. Either way the exit-to-menu flag is cleared.
        /// </summary>
        public void ReturnToDefaultState()
        {
            if (_pauseMenu.gameObject.activeSelf)
            {
                EndPauseMenu();
            }
            else
            {
                ChangeState(HudState.Explore);
            }

            ExitToMainMenu = false;
        }

        /// <summary>
        /// Exits straight away when the game state is saved, otherwise shows the given dialog as a
        /// popup.
        /// </summary>
        public void AttemptExit(GameObject _dialog)
        {
            if (GameManager.instance._saveManager.GameStateSaved)
            {
                ExitScene();
            }
            else
            {
                ShowPopupDialog(_dialog);
            }
        }

        /// <summary>
        /// With ExitToMainMenu set, this fades out and returns to the start menu; otherwise it
        /// quits the application.
        /// </summary>
        public void ExitScene()
        {
            // Called unconditionally, which also sets Time.timeScale back to 1 before the fade.
            EndPauseMenu();
            HideAllCourtHUD();

            GameManager.instance.StopAllActiveSequences();

            ChangeState(HudState.Explore);

            if (ExitToMainMenu)
            {
                EventSystem.current.SetSelectedGameObject(null);

                if (SceneManager.instance != null)
                {
                    SceneManager.instance.StopMovement();
                }

                SceneWrangler.instance.Fade(FadeType.FadeOut, OnStartMenuFadeOutComplete);
            }
            else
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Enters the Start state before cleanup and before loading the start menu scene, without a
        /// fade-in request here.
        /// </summary>
        public void OnStartMenuFadeOutComplete()
        {

            ChangeState(HudState.Start);

            GameManager.instance.ExitToStartCleanup();

            SceneWrangler.instance.ChangeScene("Start Menu", false);
        }

        /// <summary>
        /// Toggle UI visibility during gameplay
        /// </summary>
        public void ToggleHUD()
        {
            // The fixtures are found by child name on each call; the portrait is refreshed
            // whenever they become visible.
            GameObject hudFixtures = this.gameObject.transform.Find("Fixtures").gameObject;

            if (hudFixtures != null)
            {
                hudFixtures.SetActive(!hudFixtures.activeSelf);
            }

            if (hudFixtures.activeSelf)
            {
                _heroPortraitBar.SetPortrait();
            }
        }

        /// <summary>
        /// Tied to the show-UI button: HideHUD turns it on, while ShowHUD and HideHUDComplete turn
        /// it off.
        /// </summary>
        public bool IsHidden => _showUIButton.gameObject.activeSelf;

        /// <summary>
        /// Does nothing in scenes flagged as having no HUD.
        /// </summary>
        public void ShowHUD()
        {
            if (SceneManager.instance.NoHUDInScene)
            {
                return;
            }

            GameObject hudFixtures = this.gameObject.transform.Find("Fixtures").gameObject;

            if (hudFixtures != null)
            {
                hudFixtures.SetActive(true);
            }

            _showUIButton.gameObject.SetActive(false);

            _heroPortraitBar.SetPortrait();
        }

        /// <summary>
        /// Hides the fixtures and offers the show-UI button, except in scenes with no HUD.
        /// </summary>
        public void HideHUD()
        {
            GameObject hudFixtures = this.gameObject.transform.Find("Fixtures").gameObject;

            if (hudFixtures != null)
            {
                hudFixtures.SetActive(false);
            }

            if (!SceneManager.instance.NoHUDInScene)
                _showUIButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the fixtures without leaving the show-UI button visible.
        /// </summary>
        public void HideHUDComplete()
        {
            HideHUD();
            _showUIButton.gameObject.SetActive(false);
        }

        public void SwapAbilityIcon(CounterAbilitySwap swapper)
        {
            _abilityBar.SwapAbilityIcon(swapper);
        }

        public void SwapItemIcon(CounterAbilitySwap swapper)
        {
            _inventoryBar.SwapItemIcon(swapper);
        }

        public void SpawnTutorial(TutorialTemplate tutorialToSpawn)
        {
            _tutorialSpawner.SpawnTutorial(tutorialToSpawn);
        }

        public void SetClickCatcherActive(bool isActive)
        {
            _clickCatcher.gameObject.SetActive(isActive);
        }

        public bool IsClickCatcherActive()
        {
            return _clickCatcher.gameObject.activeInHierarchy;
        }

        public void SetPotraitClickyHighlightActive(bool isActive)
        {
            _portraitClickyHighlight.SetActive(isActive);
        }

        /// <summary>
        /// Clears the conversation at once, then waits before tearing down the UI, so a follow-up
        /// conversation can reuse the same UI.
        /// </summary>
        private IEnumerator EndConversationInternal()
        {
            // Cleared first so ShowConversation accepts a new conversation during the wait.
            _currentConversation = null;

            if (OnConversationEnd != null) OnConversationEnd();

            // Waits six frames before teardown.
            for (int _FrameSkip = 0; _FrameSkip < 6; _FrameSkip++)
            {
                yield return null;
            }

            // A conversation started during the wait owns the UI now, so cleanup, unfreezing and
            // showing the HUD are all skipped.
            if (_currentConversation != null)
            {
                yield break;
            }

            if (_activeConversationUi != null)
            {
                _activeConversationUi.CleanupConversation();
            }

            if (SceneManager.instance)
            {
                SceneManager.instance.UnfreezeHero();
            }

            // If convoUI is destroyed after the scene change, return. Otherwise, re enable the HUD and release the UI instance.
            if (_activeConversationUi && _activeConversationUi.DestroyConversationAfterSceneChange)
            {
                // The reference and owner are kept, so DestroyConvoOnSceneChange can destroy this
                // UI later and IsConversationActive still reports true.
                yield break;
            }

            ShowHUD();

            _activeConversationUi = null;
            _activeConversationSceneOwner = null;
        }

        /// <summary>
        /// Based on the UI reference rather than the conversation, so it stays true through the
        /// six-frame wind-down.
        /// </summary>
        public bool IsConversationActive()
        {
            return _activeConversationUi != null;
        }

        public Conversation GetActiveConversation()
        {
            return _currentConversation;
        }

        public ConversationUi GetActiveConversationUI()
        {
            return _activeConversationUi;
        }

        /// <summary>
        /// Creates the court record at the origin under its parent on first use, then opens it with
        /// the given view and present options.
        /// </summary>
        public void ShowCourtRecord(TrialWindow.TrialWindowViews nextView, bool forcePresent, bool allowPresent, bool multiplePresent)
        {
            if (_courtRecord == null)
            {
                _courtRecord = Instantiate(CourtRecordTemplate, Vector3.zero,
                    Quaternion.identity, CourtRecordParent);
            }

            _courtRecord.OpenCourtRecord(nextView, forcePresent, allowPresent, multiplePresent);
        }

        public void RestoreCourtRecord(TrialWindow.TrialWindowViews nextView, bool forcePresent, bool allowPresent, bool multiplePresent, List<TrialItemView> presentedItems)
        {
            if (_courtRecord == null)
            {
                _courtRecord = Instantiate(CourtRecordTemplate, Vector3.zero,
                    Quaternion.identity, CourtRecordParent);
            }

            _courtRecord.RestoreCourtRecord(nextView, forcePresent, allowPresent, multiplePresent, presentedItems);
        }

        public void CloseCourtRecord()
        {
            if (_courtRecord != null)
            {
                _courtRecord.CloseCourtRecord();
            }
        }

        public TrialWindow GetCourtRecord()
        {
            return _courtRecord;
        }

        /// <summary>
        /// Closes the court record, if one exists, and hides every court button group and image.
        /// </summary>
        public void HideAllCourtHUD()
        {
            CloseCourtRecord();
            CourtTrialButtons.HideCourtTestimonyButtons();
            CourtTrialButtons.HideCourtDefenseButtons();
            CourtTrialButtons.HideCourtArrowButtons();
            CourtTrialButtons.HideCourtConvoImage();
            CourtTrialButtons.HideCeneteredCourtConvoImage();
            CourtTrialButtons.HideCourtMenuButton();
            CourtTrialButtons.HideCourtHintButton();
        }

        /// <summary>
        /// Stored and applied at the start of the next conversation.
        /// </summary>
        public void SetConvoZoomOffset(Vector3 zoomOffset)
        {
            _convoZoomOffset = zoomOffset;
        }
    }
}
