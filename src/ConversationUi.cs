/*
 * Runs a dialogue through a Conversation's ordered Lines. StartConversation zooms the camera
 * (unless the conversation is a refresher), resets the per-conversation state and calls
 * ShowNextLine. ShowNextLine walks forward from _lineIndex, skips lines whose condition fails,
 * shows spoken lines through the ShowPlayerLine or ShowNPCLine coroutines, and lays out player
 * choices with ShowDialogOption. Player input comes back through OnAdvanceLineClick and
 * SelectOption; both are gated by ReadyToAdvance and then use AdvanceConversation to pick the next
 * index from loop, next or sequential links. Links in a shown line open a stack of footnotes,
 * tracked by depth and history. EndConversation runs the final outcome and hands the Hud back,
 * while CleanupConversation undoes the zoom and animator flags and may destroy this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace AdventureCore
{
	public class ConversationUi : MonoBehaviour
	{
		public ConversationUiLine PlayerUILine;
		public ConversationUiLine NPCUILine;
		public ConversationUIFootnote FootnoteUI;
        public ConversationUiLine Nameplate;
        public GameObject OptionsParent;
        public GameObject DialogParent;

        public Animator ConversationAnimator;

        public Button AdvanceLineButton;

        public AudioClip DefaultCharacterTextSound;

        /// <summary>
        /// Invoked from ShowNextLine with each line that passes its condition and does not end the
        /// conversation, before that line is shown or offered as a choice. This includes option
        /// lines that were already chosen.
        /// </summary>
        public System.Action<ConversationLine> OnConversationAdvance;
        public ConversationUIBGOverride BackgroundOverride;

        public bool DestroyConvoUIAfterSceneChange = false;

        /// <summary>
        /// True when this UI's own flag is set, and otherwise the current conversation's setting,
        /// so it needs a conversation to have been started unless the flag is on. When it is false,
        /// CleanupConversation destroys this object.
        /// </summary>
        public bool DestroyConversationAfterSceneChange {
            get {
                if (DestroyConvoUIAfterSceneChange) {
                    return true;
                }

                return _conversation.DestroyConversationAfterSceneChange;
            }
        }

        /// <summary>
        /// Set by ShowDialogOption and cleared by SelectOption and StartConversation.
        /// </summary>
        public bool IsDialogChoiceActive {
            get {
                return _dialogOptionActive;
            }
        }

        /// <summary>
        /// Seconds passed to the camera both for the zoom in at start and for the zoom out in
        /// cleanup.
        /// </summary>
        public float ConvoZoomTime = 0.85f;

        private Conversation _conversation;
        /// <summary>
        /// Options picked in this conversation. ShowNextLine passes over them, and the loop test in
        /// AdvanceConversation treats them as used up. The list is cleared on each
        /// StartConversation.
        /// </summary>
        private List<ConversationLine> _chosenOptionLines = new List<ConversationLine>();
        /// <summary>
        /// Index into _conversation.Lines. A value equal to Count means past the end, and
        /// ShowNextLine ends the conversation on it.
        /// </summary>
        private int _lineIndex;
        private ConversationUiOption[] _playerUIOptions;
        /// <summary>
        /// The outcome whose running blocks ReadyToAdvance. ReadyToAdvance forgets it once it has
        /// finished.
        /// </summary>
        private OutcomeSequence _activeSequence = null;
        private ConversationSpeaker.SpeakerIdTypes _activeHeroSpeaker;
        private ConversationSpeaker _currentSpeaker;
        /// <summary>
        /// Set by EndConversation and cleared by CleanupConversation. A conversation started
        /// between the two reuses the open window, so it gets only the short cooldown and no intro
        /// delay.
        /// </summary>
        private bool _convoAlreadyActive = false;
        /// <summary>
        /// Set when a choice is picked. The line coroutines and ReadyToAdvance wait on it until
        /// OnAnimFinished clears it.
        /// </summary>
        private bool _waitForAnimToDisplayLine = false;
        /// <summary>
        /// Cooldown in seconds before input may advance the conversation.
        /// </summary>
        private const float _cAdvanceTimeout = 0.25f;
        /// <summary>
        /// The longer cooldown for a fresh window. It is also the delay before the first line's
        /// text appears and the coroutine's wait before it clears _windowAnimatingIn.
        /// </summary>
        private const float _cStartupTimeout = 1.6f;
        /// <summary>
        /// Absolute Time.time before which ReadyToAdvance refuses input. A value of 0 means no
        /// cooldown is pending; ReadyToAdvance sets it to 0 each time it grants input. Example: a
        /// fresh start at Time.time 10 gives 11.6.
        /// </summary>
        private float _advanceTimeoutTimer = 0f;
        /// <summary>
        /// True between a fresh StartConversation and the end of the first line's intro wait. While
        /// it is true the line text is delayed.
        /// </summary>
        private bool _windowAnimatingIn = false;
        private bool _endConversationAfterLine = false;
        /// <summary>
        /// Stack of the footnote mappings that are open. The top entry's text is the one on screen.
        /// </summary>
        private List<ConversationLinkMapping> _linkHistory = new List<ConversationLinkMapping>();
        /// <summary>
        /// A link opens only mappings whose LinkDepth equals this value. Links in the line text
        /// therefore use depth 0, links inside a first footnote use depth 1, and so on.
        /// </summary>
        private int _currFootnoteDepth = 0;
        /// <summary>
        /// Height in UI units added to the dialog panel by ExpandConversationWindow and removed by
        /// the shrink and hide methods. Example: a panel 300 tall becomes 550 tall.
        /// </summary>
        private float _expandConvoAmount = 250f;
        private bool _expandedConvoWindow = false;
        private ConversationUIAnimHelper _bgAnimHelper;
        /// <summary>
        /// Set only through SkipEndingZoom; nothing here resets it between conversations.
        /// </summary>
        private bool _skipEndingZoom = false;

        private bool _dialogOptionActive = false;

        void Awake()
        {
            // GetComponentsInChildren without includeInactive collects only the option widgets
            // that are active at this point. That count limits how many choices can show at once.
            _playerUIOptions = OptionsParent.GetComponentsInChildren<ConversationUiOption>();

            _bgAnimHelper = ConversationAnimator.GetComponent<ConversationUIAnimHelper>();

            _dialogOptionActive = false;

            // Every window starts hidden until the first line is shown.
            HideLineWindows();
        }

        /// <summary>
        /// True while either visible line window is still revealing its text. Inactive windows are
        /// ignored.
        /// </summary>
        public bool IsConversationLineAnimating()
        {
            if (PlayerUILine.isActiveAndEnabled) {
                if (PlayerUILine.IsTextDisplayAnimActive()) {
                    return true;
                }
            }

            if (NPCUILine.isActiveAndEnabled) {
                if (NPCUILine.IsTextDisplayAnimActive()) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resets the state for a new conversation and shows its first displayable line. The
        /// scene's ConvoOrthoSize and the given zoomOffset are used unless the conversation
        /// supplies a size above 0 or a non-zero offset of its own.
        /// </summary>
        public void StartConversation(Conversation conversation, Vector3 zoomOffset)
        {
            _conversation = conversation;
            _chosenOptionLines.Clear();
            _currentSpeaker = null;

            _dialogOptionActive = false;

            if (!conversation.IsRefresher) {
                float convoOrtho = SceneManager.instance.ConvoOrthoSize;
                Vector3 convoZoomOffset = zoomOffset;

                if (conversation.ConvoCameraSizeOverride > 0f) {
                    convoOrtho = conversation.ConvoCameraSizeOverride;
                }

                if (conversation.ConvoZoomOffsetOverride != Vector3.zero) {
                    convoZoomOffset = conversation.ConvoZoomOffsetOverride;
                }

                FollowCamera.Instance.ZoomCamera(convoOrtho, ConvoZoomTime, convoZoomOffset);

                _windowAnimatingIn = true;
            }
            else {
                // A refresher keeps the camera as it is and uses the fast talking animation
                // instead of the zoom.
                ConversationAnimator.SetBool("IsTalkingFast", true);
            }

            ConversationAnimator.SetBool("IsTalking", true);
            _lineIndex = 0;

            // The hero's speaker id decides, in player-only conversations, which player-side lines
            // use the player window. It stays None when there is no hero or the hero has no
            // speaker.
            _activeHeroSpeaker = ConversationSpeaker.SpeakerIdTypes.None;
            ConversationSpeaker heroSpeaker = null;
            if (SceneManager.instance.CurrentHero != null) {
                heroSpeaker = SceneManager.instance.CurrentHero.GetComponent<ConversationSpeaker>();
            }
            if (heroSpeaker != null) {
                _activeHeroSpeaker = heroSpeaker.SpeakerId;
            }

            // Chained conversation: the window is already open, so there is no intro wait and only
            // the 0.25 s cooldown applies.
            if (_convoAlreadyActive) {
                _advanceTimeoutTimer = Time.time + _cAdvanceTimeout;

                _windowAnimatingIn = false;
            }
            else {
                // A refresher gets the 0.25 s cooldown; a fresh window gets 1.6 s to match its
                // intro, so input given in that time is ignored.
                if (conversation.IsRefresher) {
                    _advanceTimeoutTimer = Time.time + _cAdvanceTimeout;
                }
                else {
                    _advanceTimeoutTimer = Time.time + _cStartupTimeout;
                }
            }

            // ShowNextLine starts coroutines and returns before any text appears.
            ShowNextLine();
        }

        /// <summary>
        /// Runs the conversation's FinalOutcome and stops the current speaker's animation. The
        /// window is not hidden and the camera is not restored here; CleanupConversation does that.
        /// The Hud switches to Explore unless it is showing a Message.
        /// </summary>
        public void EndConversation()
        {
            // Marks the window as still open, so a conversation started before cleanup is treated
            // as chained.
            _convoAlreadyActive = true;

            _conversation.FinalOutcome.RunSequence();
            // Dropping the previous outcome means it no longer blocks ReadyToAdvance; only the
            // final outcome runs from here.
            _activeSequence = null;

            if (_currentSpeaker != null) {
                _currentSpeaker.StopSpeakingAnim();
            }

            if (GameManager.instance.Hud.State != HudState.Message) {
                GameManager.instance.Hud.ChangeState(HudState.Explore);
            }
        }

        /// <summary>
        /// Undoes the camera zoom unless SkipEndingZoom(true) was called, and resets the animator
        /// flags. Destruction and UI deselection happen only when
        /// DestroyConversationAfterSceneChange is false.
        /// </summary>
        public void CleanupConversation()
        {
            if (!_skipEndingZoom) {
                GameManager.instance.Hud.SetConvoZoomOffset(Vector3.zero);
                FollowCamera.Instance.EndZoom(ConvoZoomTime);
            }

            _convoAlreadyActive = false;
            ConversationAnimator.SetBool("IsTalking", false);
            ConversationAnimator.SetBool("IsTalkingFast", false);

            if (!DestroyConversationAfterSceneChange) {
                Destroy(gameObject);
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Click callback handed to each option widget by ShowDialogOption. It records the pick so
        /// the option is not offered again, starts the option's outcome, which then blocks
        /// ReadyToAdvance while it runs, and hides the choices. The next spoken line waits in its
        /// coroutine until OnAnimFinished.
        /// </summary>
        public void SelectOption(ConversationLine chosenLine)
        {
            if (!ReadyToAdvance()) {
                return;
            }

            _chosenOptionLines.Add(chosenLine);
            if (chosenLine.Outcome != null) {
                _activeSequence = chosenLine.Outcome;
                chosenLine.Outcome.RunSequence();
            }

            ConversationAnimator.SetBool("ShowChoices", false);
            _waitForAnimToDisplayLine = true;

            _dialogOptionActive = false;

            // Follows the chosen option's own end, loop and next links rather than those of the
            // line shown before it.
            AdvanceConversation(chosenLine);
        }

        /// <summary>
        /// A click does exactly one thing, in this priority: finish a text reveal, open a footnote
        /// link, step back one footnote, or advance the conversation.
        /// </summary>
        public void OnAdvanceLineClick()
        {
            if (!ReadyToAdvance()) {
                return;
            }

            if (PlayerUILine.isActiveAndEnabled && PlayerUILine.IsTextDisplayAnimActive()) {
                PlayerUILine.FinishLineDisplay();
                return;
            }

            if (NPCUILine.isActiveAndEnabled && NPCUILine.IsTextDisplayAnimActive()) {
                NPCUILine.FinishLineDisplay();
                return;
            }

            // Finds the visible line's text to hit-test for links. The colour defaults to white
            // when neither line window is active.
            TextMeshProUGUI activeLine = null;
            Color activeLineColor = Color.white;
            if (PlayerUILine.isActiveAndEnabled) {
                activeLine = PlayerUILine.Content;
            }
            else if (NPCUILine.isActiveAndEnabled) {
                activeLine = NPCUILine.Content;
            }

            if (activeLine != null) {
                activeLineColor = activeLine.color;
            }

            // Maps the current speaker's colour through the background override so the footnote
            // gets the same text colour and background sprite as the line. This reads
            // _currentSpeaker, which a line coroutine sets once it reaches display.
            if (BackgroundOverride != null) {
                ConversationUIBGOverride.TextColorMapping mapping = BackgroundOverride.GetTextMapping(_currentSpeaker.TextColor);

                if (mapping != null) {
                    if (mapping.OverrideTextColor) {
                        activeLineColor = mapping.NewTextColor;
                    }
                    FootnoteUI.BackgroundImage.sprite = mapping.BGOverride;
                }
            }

            // An open footnote takes the hit-test instead of the line under it, so links inside
            // footnotes open deeper footnotes.
            if (FootnoteUI.gameObject.activeSelf) {
                activeLine = FootnoteUI.Content;
            }

            int linkIntersect = -1;
            if (activeLine != null) {
                // FindIntersectingLink returns -1 when the mouse is over no link. The UI camera is
                // needed to map the screen position onto the canvas text.
                linkIntersect = TMP_TextUtilities.FindIntersectingLink(activeLine, Input.mousePosition, GameManager.instance.UICamera);
            }

            if (linkIntersect != -1) {
                TMP_LinkInfo linkInfo = activeLine.textInfo.linkInfo[linkIntersect];

                string linkId = linkInfo.GetLinkID();
                // Numeric link ids pick a mapping by LinkIndex. Example: id "2" at depth 0 opens
                // the current line's mapping with LinkIndex 2 and LinkDepth 0.
                int linkIndexVal = 0;

                //presumably this is a footnote, exit so we don't go to next convo line
                if (string.IsNullOrEmpty(linkId) || !int.TryParse(linkId, out linkIndexVal)) {
                    return;
                }

                // Only the current line's mappings at the current depth match. A match pushes the
                // mapping, raises the depth and shows its text. A numeric link with no match falls
                // through to the close and advance steps below.
                foreach (ConversationLinkMapping linkMap in _conversation.Lines[_lineIndex].LinkMappings) {
                    if (linkMap.LinkIndex == linkIndexVal && linkMap.LinkDepth == _currFootnoteDepth) {
                        _currFootnoteDepth++;
                        _linkHistory.Add(linkMap);

                        FootnoteUI.Content.text = linkMap.MessageText;
                        FootnoteUI.Content.color = activeLineColor;
                        FootnoteUI.gameObject.SetActive(true);
                        return;
                    }
                }
            }

            // A click off any link while a footnote is open steps back one level: it pops the top
            // mapping and shows the one beneath, or hides the footnote when none remain. Example:
            // depth 2 with two entries becomes depth 1 showing the first entry's text.
            if (FootnoteUI.gameObject.activeSelf) {
                _linkHistory.RemoveAt(_linkHistory.Count - 1);
                --_currFootnoteDepth;

                if (_linkHistory.Count > 0) {
                    FootnoteUI.Content.text = _linkHistory[_linkHistory.Count - 1].MessageText;
                }
                else {
                    FootnoteUI.gameObject.SetActive(false);
                }

                return;
            }

            // With no footnote open and no link opened, the current line's links decide the next
            // line.
            ConversationLine currentLine = _conversation.Lines[_lineIndex];
            AdvanceConversation(currentLine);
        }

        /// <summary>
        /// Releases the coroutines waiting on _waitForAnimToDisplayLine and hides every option
        /// widget collected in Awake.
        /// </summary>
        public void OnAnimFinished()
        {
            _waitForAnimToDisplayLine = false;

            foreach (ConversationUiOption option in _playerUIOptions) {
                option.HideOption();
            }
        }

        /// <summary>
        /// Makes the next AdvanceConversation end the conversation whatever its line says. The flag
        /// is cleared when it fires.
        /// </summary>
        public void EndConversationOnNexLine()
        {
            _endConversationAfterLine = true;
        }

        public void SkipEndingZoom(bool skipEndingZoom)
        {
            _skipEndingZoom = skipEndingZoom;
        }

        /// <summary>
        /// The height change is relative to the current size, so expand and shrink need to
        /// alternate to return the panel to its base size. ShowNextLine shrinks an expanded window
        /// before the next spoken line.
        /// </summary>
        public void ExpandConversationWindow()
        {
            _bgAnimHelper.HeightOffset = _expandConvoAmount;

            RectTransform rTransform = DialogParent.transform as RectTransform;
            rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, rTransform.sizeDelta.y + _expandConvoAmount);
            _expandedConvoWindow = true;
        }

        public void ShrinkConversationWindow()
        {
            _bgAnimHelper.HeightOffset = 0f;

            RectTransform rTransform = DialogParent.transform as RectTransform;
            rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, rTransform.sizeDelta.y - _expandConvoAmount);
            _expandedConvoWindow = false;
        }

        /// <summary>
        /// Applies the same height reduction and flag reset as ShrinkConversationWindow.
        /// </summary>
        public void HideConversationWindow()
        {
            _bgAnimHelper.HeightOffset = 0f;

            RectTransform rTransform = DialogParent.transform as RectTransform;
            rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, rTransform.sizeDelta.y - _expandConvoAmount);
            _expandedConvoWindow = false;
        }

        /// <summary>
        /// Hides both line windows, the nameplate and every option widget collected in Awake.
        /// </summary>
        public void HideLineWindows()
        {
            PlayerUILine.HideLine();
            NPCUILine.HideLine();
            Nameplate.HideLine();

            foreach (ConversationUiOption option in _playerUIOptions) {
                option.HideOption();
            }
        }

        /// <summary>
        /// Sets _lineIndex from currentLine and then shows from there. The priority is: ending,
        /// either by the line or by EndConversationOnNexLine; then a loop target; then an explicit
        /// NextLineIndex; then the following line.
        /// </summary>
        void AdvanceConversation(ConversationLine currentLine)
        {
            if (currentLine.EndsConversation || _endConversationAfterLine) {
                _endConversationAfterLine = false;
                EndConversation();
                return;
            }

            // Loops back only while the option block at LoopLineIndex still has an unchosen option
            // whose NextLineIndex is -1 or points at a line that does not end the conversation.
            // The scan stops at the first non-option line or at the end of Lines. If the loop
            // target is not an option, NextLineIndex is used.
            if (currentLine.LoopLineIndex != -1) {
                bool loopToCurrLine = false;

                int lineIndex = currentLine.LoopLineIndex;
                ConversationLine activeLine = _conversation.Lines[lineIndex];
                while (activeLine.IsPlayerOption) {
                    if (!_chosenOptionLines.Contains(activeLine)) {
                        if (activeLine.NextLineIndex == -1 || !_conversation.Lines[activeLine.NextLineIndex].EndsConversation) {
                            loopToCurrLine = true;
                            break;
                        }
                    }

                    ++lineIndex;
                    if (lineIndex >= _conversation.Lines.Count) {
                        break;
                    }
                    activeLine = _conversation.Lines[lineIndex];
                }

                if (loopToCurrLine) {
                    _lineIndex = currentLine.LoopLineIndex;
                }
                else {
                    _lineIndex = currentLine.NextLineIndex;
                }
            }
            else if (currentLine.NextLineIndex != -1) {
                _lineIndex = currentLine.NextLineIndex;
            }
            else {
                ++_lineIndex;
            }

            ShowNextLine();
        }

        /// <summary>
        /// Steps through lines from _lineIndex until it has shown one spoken line, laid out one or
        /// more options, or ended the conversation.
        /// </summary>
        void ShowNextLine()
        {
            bool display = true;
            while (display) {
                if (_conversation.Lines.Count == _lineIndex) {
                    EndConversation();
                    display = false;
                    break;
                }

                ConversationLine line = _conversation.Lines[_lineIndex];
                // An unmet condition skips a spoken line. It skips an option only when another
                // option follows, so a failed last option stops the loop, leaving whatever options
                // were already laid out.
                if (!line.Condition.IsSatisfied) {
                    //skip line if it has unmet condition
                    if (line.IsPlayerOption) {
                        //if we have a player option, check if it's the last line in the conversation
                        //if it is, we're done branching through options
                        //otherwise we continue loop to check next line

                        if (_lineIndex + 1 >= _conversation.Lines.Count || !_conversation.Lines[_lineIndex + 1].IsPlayerOption) {
                            display = false;
                        }
                        else {
                            ++_lineIndex;
                        }
                    }
                    else {
                        ++_lineIndex;
                    }

                    continue;
                }

                if (line.EndsConversation) {
                    EndConversation();
                    display = false;
                }
                else {
                    if (OnConversationAdvance != null) {
                        OnConversationAdvance(line);
                    }

                    // Re-arms the short cooldown only after ReadyToAdvance has cleared the timer;
                    // a pending startup cooldown is left untouched.
                    if (Mathf.Approximately(_advanceTimeoutTimer, 0f)) {
                        _advanceTimeoutTimer = Time.time + _cAdvanceTimeout;
                    }

                    if (line.IsPlayerOption) {
                        // An option that was already picked is passed over, and the loop continues
                        // with the next index.
                        if (_chosenOptionLines.Contains(line)) {
                            ++_lineIndex;
                        }
                        else {
                            //block conversation advancing on click until user makes a choice
                            AdvanceLineButton.enabled = false;
                            // ShowDialogOption fills the next free widget, so consecutive options
                            // stack in the order they appear in Lines.
                            ShowDialogOption(line);

                            //below block is mostly cutscene cameras specific code. allows for multiple 
                            //player options, followed by multple npc responses, handles zoom levels better
                            if (_lineIndex + 1 < _conversation.Lines.Count &&  //make sure there are more lines 
                                _conversation.Lines[_lineIndex + 1].IsPlayerOption) //next line is also a player option
                            {   
                                ++_lineIndex;
                                //now we have another option. handle this line immediately, next iteration of this method
                            }
                            else {
                                //otherwise, there are no more options to show, we're done
                                //note: you need to then use outcomes to continue the convo (i.e., go to another option set or end the conversation
                                display = false;
                            }
                        }
                    }
                    else {
                        // Each spoken line returns an expanded window to its normal size and turns
                        // click advancing back on.
                        if (_expandedConvoWindow) {
                            ShrinkConversationWindow();
                        }
                        AdvanceLineButton.enabled = true;

                        // Player lines use the player window. In player-only conversations only
                        // the active hero's lines go there, and other player-side speakers use the
                        // NPC window.
                        if (line.IsPlayerSpeaking) {
                            if (_conversation.IsPlayerOnly) {
                                if (line.SpeakerId == _activeHeroSpeaker) {
                                    StartCoroutine(ShowPlayerLine(line));
                                }
                                else {
                                    StartCoroutine(ShowNPCLine(line));
                                }
                            }
                            else {
                                StartCoroutine(ShowPlayerLine(line));
                            }
                        }
                        else {
                            StartCoroutine(ShowNPCLine(line));
                        }

                        display = false;

                        if (_conversation.Lines[_lineIndex].IsPlayerOption) {
                            display = true;
                            ++_lineIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine that waits out the line's outcome (when HideLineUntilOutcomeFinishes is set)
        /// and any pending choice animation. It then plays the sound and effect, resolves speed,
        /// emotion and colour, and fills the player window and nameplate.
        /// </summary>
        IEnumerator ShowPlayerLine(ConversationLine line)
        {
            ConversationSpeaker playerSpeaker = Conversation.FindSpeakerInScene(line.SpeakerId);

            // The previous speaker's animation stops only when a different speaker takes over.
            if (playerSpeaker != _currentSpeaker) {
                if (_currentSpeaker != null) {
                    _currentSpeaker.StopSpeakingAnim();
                }
            }

            if (line.Outcome != null) {
                _activeSequence = line.Outcome;
                line.Outcome.RunSequence();

                if (line.HideLineUntilOutcomeFinishes) {
                    while (line.Outcome.IsSequenceRunning()) {
                        yield return null;
                    }
                }
            }

            while (_waitForAnimToDisplayLine) {
                yield return null;
            }

            // Looks the speaker up again after the waits, since it may have appeared during the
            // outcome. If it is still missing, the error is logged and the conversation ends.
            if (!playerSpeaker) {
                playerSpeaker = Conversation.FindSpeakerInScene(line.SpeakerId);
                if (!playerSpeaker) {
                    Debug.LogError("No speaker found for speaker id " + line.SpeakerId);
                    EndConversation();
                    yield break;
                }
            }

            if (playerSpeaker.OnShowLineOneshotSound) {
                GameManager.instance.PlayWorldSound(playerSpeaker.OnShowLineOneshotSound);
            }

            // An Objection effect adds 1.25 s to a pending cooldown and holds the line back 1 s. A
            // timer already cleared to 0 gets nothing added.
            if (line.LineVFX != ConversationLine.LineVFXTypes.None) {
                GameManager.instance.Hud.ScreenVFX.TriggerLineVFX(line.LineVFX);
                if (line.LineVFX == ConversationLine.LineVFXTypes.Objection) {
                    if (!Mathf.Approximately(_advanceTimeoutTimer, 0f)) {
                        _advanceTimeoutTimer += 1.25f;      //advance should wait until vo is done
                    }

                    yield return new WaitForSeconds(1f);
                }
            }

            _currentSpeaker = playerSpeaker;

            string cachedText = playerSpeaker.FormatLineText(line.LineText);
            AudioClip lineAudio = DefaultCharacterTextSound;
            if (playerSpeaker.CharacterDisplaySound != null) {
                lineAudio = playerSpeaker.CharacterDisplaySound;
            }

            // TextSpeed.None and EmotionIndex -1 both mean reuse what this speaker used last.
            ConversationLine.TextSpeed textSpeed = line.DisplaySpeed;
            if (textSpeed == ConversationLine.TextSpeed.None) {
                textSpeed = _currentSpeaker.GetLastTextSpeed();
            }

            int emotionIndex = line.EmotionIndex;
            if (emotionIndex == -1) {
                emotionIndex = _currentSpeaker.GetLastEmotionIndex();
            }

            NPCUILine.HideLine();
            // While the window animates in, the text reveal is delayed by the startup time.
            if (_windowAnimatingIn) {
                PlayerUILine.SetLineDisplayDelay(_cStartupTimeout);
            }
            else {
                playerSpeaker.TriggerSpeakerAnim(emotionIndex);
            }

            // Colour priority runs from the speaker's colour to the line's override to the
            // background mapping, and the mapping can also swap the window and nameplate sprites.
            Color32 lineColor = playerSpeaker.TextColor;
            if (line.TextColorOverride != ConversationSpeaker.BloodTypeTextColor.None) {
                lineColor = ConversationSpeaker.GetBloodColor(line.TextColorOverride);
            }

            if (BackgroundOverride != null) {
                ConversationUIBGOverride.TextColorMapping mapping = BackgroundOverride.GetTextMapping(lineColor);

                if (mapping != null) {
                    if (mapping.OverrideTextColor) {
                        lineColor = mapping.NewTextColor;
                    }
                    PlayerUILine.BackgroundImage.sprite = mapping.BGOverride;
                    Nameplate.BackgroundImage.sprite = mapping.BGOverride;
                }
            }

            //set the correct emotion/animation for this line
            playerSpeaker.TriggerSpeakerAnim(emotionIndex);
            playerSpeaker.SetLastTextSpeed(textSpeed);
            PlayerUILine.ShowLine(cachedText, null, lineColor, textSpeed, playerSpeaker.BaseTextSpeed, lineAudio);
            // The nameplate shows the speaker id's enum name at once.
            Nameplate.ShowLine(line.SpeakerId.ToString(), null, lineColor, ConversationLine.TextSpeed.Immediate, 1f, null);

            // The line is still fully set up, including speaker, speed and sound, but its window
            // and nameplate are hidden.
            if (line.HideConversationWindowForLine) {
                PlayerUILine.HideLine();
                Nameplate.HideLine();
            }

            // After the intro wait the flag clears and the speaker animation is triggered again.
            if (_windowAnimatingIn) {
                yield return new WaitForSeconds(_cStartupTimeout);

                _windowAnimatingIn = false;
                playerSpeaker.TriggerSpeakerAnim(emotionIndex);
            }
        }

        /// <summary>
        /// Coroutine that shows a line in the NPC window, following the same steps as
        /// ShowPlayerLine. The differences are that a speaker change is judged by owning character,
        /// a missing speaker ends the conversation two frames after the log, and the nameplate can
        /// be replaced by a placeholder.
        /// </summary>
        IEnumerator ShowNPCLine(ConversationLine line)
        {
            ConversationSpeaker npcSpeaker = Conversation.FindSpeakerInScene(line.SpeakerId);

            // Speakers with the same owner character keep their animation running from one line to
            // the next.
            if (npcSpeaker && _currentSpeaker != null && npcSpeaker.GetOwnerChar() != _currentSpeaker.GetOwnerChar()) {
                _currentSpeaker.StopSpeakingAnim();
            }

            if (line.Outcome != null) {
                _activeSequence = line.Outcome;
                line.Outcome.RunSequence();

                if (line.HideLineUntilOutcomeFinishes) {
                    while (line.Outcome.IsSequenceRunning()) {
                        yield return null;
                    }
                }
            }

            // A speaker missing at the start is looked up again after the outcome wait, and the
            // owner check is then repeated against it.
            if (npcSpeaker == null) {
                npcSpeaker = Conversation.FindSpeakerInScene(line.SpeakerId);
                if (!npcSpeaker) {
                    Debug.LogError("No speaker found for speaker id " + line.SpeakerId);
                    yield return null;
                    yield return null;
                    EndConversation();
                    yield break;
                }

                if (_currentSpeaker != null && npcSpeaker.GetOwnerChar() != _currentSpeaker.GetOwnerChar()) {
                    _currentSpeaker.StopSpeakingAnim();
                }
            }

            while (_waitForAnimToDisplayLine) {
                yield return null;
            }

            if (npcSpeaker.OnShowLineOneshotSound) {
                GameManager.instance.PlayWorldSound(npcSpeaker.OnShowLineOneshotSound);
            }

            if (line.LineVFX != ConversationLine.LineVFXTypes.None) {
                GameManager.instance.Hud.ScreenVFX.TriggerLineVFX(line.LineVFX);
                if (line.LineVFX == ConversationLine.LineVFXTypes.Objection) {
                    if (!Mathf.Approximately(_advanceTimeoutTimer, 0f)) {
                        _advanceTimeoutTimer += 1.25f;      //advance should wait until vo is done
                    }

                    yield return new WaitForSeconds(1f);
                }
            }

            _currentSpeaker = npcSpeaker;
            PlayerUILine.HideLine();

            string cachedText = npcSpeaker.FormatLineText(line.LineText);
            AudioClip lineAudio = DefaultCharacterTextSound;
            if (npcSpeaker.CharacterDisplaySound != null) {
                lineAudio = npcSpeaker.CharacterDisplaySound;
            }

            ConversationLine.TextSpeed textSpeed = line.DisplaySpeed;
            if (textSpeed == ConversationLine.TextSpeed.None) {
                textSpeed = _currentSpeaker.GetLastTextSpeed();
            }

            int emotionIndex = line.EmotionIndex;
            if (emotionIndex == -1) {
                emotionIndex = _currentSpeaker.GetLastEmotionIndex();
            }

            // During the intro the text is delayed and the animation waits for the end of the
            // coroutine; otherwise the animation starts now.
            if (_windowAnimatingIn) {
                NPCUILine.SetLineDisplayDelay(_cStartupTimeout);
            }
            else {
                npcSpeaker.TriggerSpeakerAnim(emotionIndex);
            }

            Color32 lineColor = npcSpeaker.TextColor;
            if (line.TextColorOverride != ConversationSpeaker.BloodTypeTextColor.None) {
                lineColor = ConversationSpeaker.GetBloodColor(line.TextColorOverride);
            }

            if (BackgroundOverride != null) {
                ConversationUIBGOverride.TextColorMapping mapping = BackgroundOverride.GetTextMapping(lineColor);

                if (mapping != null) {
                    if (mapping.OverrideTextColor) {
                        lineColor = mapping.NewTextColor;
                    }
                    NPCUILine.BackgroundImage.sprite = mapping.BGOverride;
                    Nameplate.BackgroundImage.sprite = mapping.BGOverride;
                }
            }

            NPCUILine.ShowLine(cachedText, null, lineColor, textSpeed, npcSpeaker.BaseTextSpeed, lineAudio);

            // The combined speaker id gets a two-name label. A speaker whose name counter is still
            // 0 is shown as "?????", or as its own unknown-name text when that is set.
            string nameplatePlaceholder = line.SpeakerId.ToString();
            if (line.SpeakerId == ConversationSpeaker.SpeakerIdTypes.BARZUM_AND_BAIZLI) {
                nameplatePlaceholder = "BARZUM & BAIZLI";
            }
            if (npcSpeaker.NameLearnedCounter != null && npcSpeaker.NameLearnedCounter.GetValue() == 0) {
                nameplatePlaceholder = "?????";
                if (!string.IsNullOrEmpty(npcSpeaker.NameUnknownNameplateOverride)) {
                    nameplatePlaceholder = npcSpeaker.NameUnknownNameplateOverride;
                }
            }

            Nameplate.ShowLine(nameplatePlaceholder, null, lineColor, ConversationLine.TextSpeed.Immediate, 1f, null);

            if (line.HideConversationWindowForLine) {
                NPCUILine.HideLine();
                Nameplate.HideLine();
            }

            if (_windowAnimatingIn) {
                yield return new WaitForSeconds(_cStartupTimeout);

                _windowAnimatingIn = false;
                npcSpeaker.TriggerSpeakerAnim(emotionIndex);
            }
        }

        /// <summary>
        /// Puts line into the first inactive option widget, colours it, and passes SelectOption as
        /// the click callback. ShowChoices is raised for the animator; SelectOption lowers it.
        /// </summary>
        void ShowDialogOption(ConversationLine line)
        {
            //find open dialog box
            ConversationUiOption option;
            int i;
            for (i = 0; i < _playerUIOptions.Length; ++i) {
                option = _playerUIOptions[i];
                if (!option.gameObject.activeSelf) {
                    break;
                }
            }

            OptionsParent.SetActive(true);

            _dialogOptionActive = true;
            option = _playerUIOptions[i];

            // Option text colour starts from the JOEY speaker found in the scene, so that speaker
            // has to be present. The line's override and the background mapping follow, in the
            // same order as for spoken lines.
            Color32 lineColor = Conversation.FindSpeakerInScene(ConversationSpeaker.SpeakerIdTypes.JOEY).TextColor;
            if (line.TextColorOverride != ConversationSpeaker.BloodTypeTextColor.None) {
                lineColor = ConversationSpeaker.GetBloodColor(line.TextColorOverride);
            }

            if (BackgroundOverride != null) {
                ConversationUIBGOverride.TextColorMapping mapping = BackgroundOverride.GetTextMapping(lineColor);

                if (mapping != null) {
                    if (mapping.OverrideTextColor) {
                        lineColor = mapping.NewTextColor;
                    }
                    option.BackgroundImage.sprite = mapping.BGOverride;
                }
            }

            option.ShowOption(line, lineColor, SelectOption);

            ConversationAnimator.SetBool("ShowChoices", true);
        }

        /// <summary>
        /// Gate for both input paths. It refuses while an outcome runs, while the choice animation
        /// is pending, during trial item-present or press sequences, or before the cooldown time.
        /// On success it zeroes the timer, which ShowNextLine reads as no cooldown pending.
        /// </summary>
        bool ReadyToAdvance()
        {
            if (_activeSequence != null) {
                if (_activeSequence.IsSequenceRunning()) {
                    return false;
                }

                // A finished sequence is forgotten so later checks skip it.
                _activeSequence = null;
            }

            if (_waitForAnimToDisplayLine) {
                return false;
            }

            // The trial checks apply only when the scene has a TrialManager.
            if (SceneManager.instance != null && SceneManager.instance.TrialManager != null) {
                if (SceneManager.instance.TrialManager.IsItemPresentCoroutineActive) {
                    return false;
                }

                if (GameManager.instance.Hud.CourtTrialButtons.IsPressSequenceRunning) {
                    return false;
                }
            }

            if (_advanceTimeoutTimer > Time.time) {
                return false;
            }

            // Example: with the timer at 11.6 and Time.time at 11.7 the check passes and the timer
            // becomes 0. The next line shown re-arms it to about 11.95.
            _advanceTimeoutTimer = 0f;

            return true;
        }
	}
}
