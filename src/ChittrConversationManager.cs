using System.Collections;
using System.Collections.Generic;
using AdventureCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds Chittr posts from conversations. Posts from a run still in progress sit in
/// _newlyCreatedPosts until it ends, and sent posts move to _existingPosts. Unlock counters decide
/// which conversations and conticks load and in what order.
/// </summary>
public class ChittrConversationManager : MonoBehaviour
{
    #region // HEADER -----------> Classes
    /// <summary>
    /// Pairs a conversation with its unlock counter. A counter value above 0 means unlocked, and
    /// the value sets its place in the history. SpeakerId picks the contick whose history shows it.
    /// </summary>
    [System.Serializable]
    public class ChittrHistoryEntry
    {
        public CounterData ConvoUnlockCounter;
        public Conversation ChittrConvo;
        public ConversationSpeaker.SpeakerIdTypes SpeakerId = ConversationSpeaker.SpeakerIdTypes.None;
    }
    /// <summary>
    /// In ConticksCounters, ChittrContick is the prefab. In _unlockedConticks it is the created
    /// instance, which ClearChittrHistory destroys.
    /// </summary>
    [System.Serializable]
    public class ChittrContickEntry
    {
        public CounterData ConvoUnlockCounter;
        public GameObject ChittrContick;
    }
    #endregion

    #region // HEADER -----------> PUBLIC -----------> SHOW

    public List<ChittrPostAttributes> ChittrPostPrefabs = new List<ChittrPostAttributes>();

    public Transform ChittrConversationParent;
    public Transform ChittrContickParent;
    public ScrollRect ChittrConvoScrollRect;

    [Header("Conversation Histories")]
    public List<ChittrHistoryEntry> ConvoHistory = new List<ChittrHistoryEntry>();

    [Header("Chittr Conticks")]
    public List<ChittrContickEntry> ConticksCounters = new List<ChittrContickEntry>();

    public AudioClip MessageSendSFX;
    public AudioClip MessageRecieveSFX;

    [HideInInspector] public System.Action OnConversationStart;
    [HideInInspector] public System.Action OnConversationEnd;

    #endregion


    #region // HEADER -----------> PRIVATE -----------> SHOW

    /// <summary>
    /// Reset to 0 at the start of every RunConversation.
    /// </summary>
    private int _lineIndex = -1;
    private List<GameObject> _existingPosts = new List<GameObject>();
    private List<GameObject> _newlyCreatedPosts = new List<GameObject>();

    private List<ChittrContickEntry> _unlockedConticks = new List<ChittrContickEntry>();

    // Flags/state.
    private Conversation _activeConvo = null;
    private bool _showNextLine = false;
    private bool _forceScrollToBottom = false;
    private bool _abortConvo = false;
    private bool _showConvoTextImmediately = false;
    private ConversationSpeaker.SpeakerIdTypes _activeSpeaker;

    #endregion

    public Conversation GetActiveChittrConvo() { return _activeConvo; }

    #region // CHITTR REGION STUFF -----> MONO -----> MAIN


    void Start()
    {
        ChittrConvoScrollRect.onValueChanged.AddListener(OnChittrConvoScrollRectUpdate);
        _activeSpeaker = ConversationSpeaker.SpeakerIdTypes.XEFROS;
    }

    #endregion
    #region // HEADER -----------> PUBLIC -----------> FUNCTIONS

    /// <summary>
    /// Creates each contick whose counter is above 0, ordered by ascending counter value. A contick
    /// is skipped if an instance with the same counter reference already exists, so repeated calls
    /// add only newly unlocked ones.
    /// </summary>
    public void LoadChittrConticks()
    {
        List<ChittrContickEntry> contickUnlockOrder = new List<ChittrContickEntry>();

        // Gather and sort all the contick unlocks (doing this since we don't have code access to the Counter.Set() function).
        foreach (ChittrContickEntry contick in ConticksCounters)
        {
            int unlockValue = contick.ConvoUnlockCounter.GetValue();
            if (unlockValue > 0)
            {
                // Make sure we didn't already create this convo.
                bool alreadyCreated = false;
                for (int contickIndex = 0; contickIndex < _unlockedConticks.Count; ++contickIndex)
                {
                    if (_unlockedConticks[contickIndex].ConvoUnlockCounter == contick.ConvoUnlockCounter)
                    {
                        alreadyCreated = true; break;
                    }
                }

                // Don't load in convos we've already shown.
                if (!alreadyCreated)
                {
                    // Insert convos into the unlocked convo history based on their 'unlock' counter amount.
                    int insertIndex = 0;
                    // Stable insertion. With values [1, 3, 3, 5] already placed, a new 3 stops at
                    // the 5 and goes to index 3, so equal values keep their ConticksCounters
                    // order.
                    for (int historyIndex = 0; historyIndex < contickUnlockOrder.Count; ++historyIndex)
                    {
                        if (contickUnlockOrder[historyIndex].ConvoUnlockCounter.GetValue() > unlockValue) break;
                        insertIndex = historyIndex + 1;
                    }

                    contickUnlockOrder.Insert(insertIndex, contick);
                }
            }
        }

        // Create the convo gameobjects.
        foreach (ChittrContickEntry contickEntry in contickUnlockOrder)
        {
            GameObject newContick = Instantiate(contickEntry.ChittrContick,
                                                    Vector3.zero,
                                                    Quaternion.identity,
                                                    ChittrContickParent);

            // Stash it.
            ChittrContickEntry contickRef = new ChittrContickEntry();
            contickRef.ChittrContick = newContick;
            contickRef.ConvoUnlockCounter = contickEntry.ConvoUnlockCounter;
            _unlockedConticks.Add(contickRef);
        }
    }

    /// <summary>
    /// Rebuilds the history for _activeSpeaker only, using entries whose counter is above 0, sorted
    /// the same way as the conticks. Lines are shown straight away with no sounds.
    /// </summary>
    public void LoadChittrConvoHistory()
    {
        // Load the appropriate contick.
        LoadChittrConticks();

        // Setup the new convos entries list that will get loaded in.
        List<ChittrHistoryEntry> unlockedConvoHistory = new List<ChittrHistoryEntry>();

        // Go through all the convo history we have and determine what order we should be setting these conversations up in.
        // Do this because we don't have code access to the convo unlock counters like we need to sort them.
        foreach (ChittrHistoryEntry convoEntry in ConvoHistory)
        {
            // Only show the convos for the current contick.
            if (convoEntry.SpeakerId == _activeSpeaker)
            {

                int unlockValue = convoEntry.ConvoUnlockCounter.GetValue();
                if (unlockValue > 0)
                {
                    // Insert convos into the unlocked convo history based on their 'unlock' counter amount.
                    int insertIndex = 0;
                    for (int historyIndex = 0; historyIndex < unlockedConvoHistory.Count; ++historyIndex)
                    {
                        if (unlockedConvoHistory[historyIndex].ConvoUnlockCounter.GetValue() > unlockValue) break;
                        insertIndex = historyIndex + 1;
                    }

                    unlockedConvoHistory.Insert(insertIndex, convoEntry);
                }
            }
        }

        // Now that we're all sorted out, create UI for the conversation history.
        foreach (ChittrHistoryEntry convoHistory in unlockedConvoHistory)
        {
            // ShowConversationLine files every post under _newlyCreatedPosts, so they have to be
            // moved out below.
            foreach(ConversationLine line in convoHistory.ChittrConvo.Lines)
            {
                ShowConversationLine(line);
            }
        }

        // The history is already sent: keep it out of the unsent posts that a stopped conversation destroys.
        _existingPosts.AddRange(_newlyCreatedPosts);
        _newlyCreatedPosts.Clear();

        // Force the convos to show at the newest message.
        _forceScrollToBottom = true;
    }

    // When the player is moving the scroll rect around, disable the force.
    public void OnChittrConvoScrollRectUpdate(Vector2 newValue)
    {
        // Applies the forced bottom position on one scroll change only, then drops the flag so the
        // player's own scrolling isn't overridden.
        if (_forceScrollToBottom)
        {
            ChittrConvoScrollRect.verticalNormalizedPosition = 0;
            ChittrConvoScrollRect.verticalScrollbar.value = 0;

            _forceScrollToBottom = false;
        }
    }

    // If showing history, shows all text right when we start.
    public void RunChittrConversation(Conversation chittrConversation, bool showAllTextImmediately)
    {
        // Reset flags.
        _abortConvo = false;
        _showConvoTextImmediately = showAllTextImmediately;

        // Set the new conversations.
        _activeConvo = chittrConversation;

        // Figure out where in the chittr convo history this one would go.
        int highestHistoryConvoUnlock = -1;
        CounterData newConvoBucket = null;
        foreach (ChittrHistoryEntry convoEntry in ConvoHistory)
        {
            // If we found our open slot, grab it's counter and continue on
            if (convoEntry.ChittrConvo == chittrConversation)
            {
                newConvoBucket = convoEntry.ConvoUnlockCounter;
                continue;
            }

            // Find the index we're up to on the convos.
            int indexUnlockValue = convoEntry.ConvoUnlockCounter.GetValue();
            if (highestHistoryConvoUnlock < indexUnlockValue) highestHistoryConvoUnlock = indexUnlockValue;
        }

        // On this early return no coroutine starts and OnConversationStart is not raised, but
        // _activeConvo and the flags are already changed.
        if (newConvoBucket == null) { Debug.LogWarning("Failed to find convo counter in Chittr history, please add it to the ChittrConvoManager in the Global Module!"); return; }

        // Update the convo counters to unlock the next conversation. This allows us to save the Chittr histories.
        highestHistoryConvoUnlock++;
        newConvoBucket.Set(highestHistoryConvoUnlock);

        // Preset so the first line appears without waiting for a click.
        _showNextLine = true;
        StartCoroutine(RunConversation());

        // Let external listeners know a conversation is being run.
        OnConversationStart?.Invoke();
    }

    // Notifies the conversation runner to stop Chirping and remove the unsent Chirps.
    public void StopChittrConvo()
    {
        // Specifically destroy the convo posts that have not yet been sent.
        foreach(GameObject chirpPost in _newlyCreatedPosts)
        {
            Destroy(chirpPost);
        }

        // Clear the references.
        _newlyCreatedPosts.Clear();

        _abortConvo = true;
    }

    // Currently does not destroy the counters and so the history will still load in unless the player starts a new game.
    // This is intended. We assume in-universe this option is "delete own posts and clear Chittr cache" so it can be reloaded by selecting the profile again.
    public void ClearChittrHistory()
    {
        StopChittrConvo();
        foreach(GameObject convo in _existingPosts)
        {
            Destroy(convo);
        }
        _existingPosts.Clear();

        foreach(ChittrContickEntry contick in _unlockedConticks)
        {
            Destroy(contick.ChittrContick);
        }
        _unlockedConticks.Clear();
    }
    #endregion
    #region // HEADER -----------> PRIVATE -----------> FUNCTIONS

    // Coroutine to manage the advancement to the next line of text.
    private IEnumerator RunConversation()
    {
        // Abort is checked before anything else on every pass, so a stop takes effect within a
        // frame.
        _lineIndex = 0;

        while (true)
        {
            // Special case where we cancel all active Chirps and destroy them.
            if (_abortConvo)
            {
                break;
            }

            // Wait until we're ready to show the next line.
            if (!_showNextLine)
            {
                yield return null;
                continue;
            }

            // Reset the flag.
            _showNextLine = false;

            // That's the end of the conversation!
            if (_lineIndex >= _activeConvo.Lines.Count)
            {
                break;
            }

            // Set the number of lines to run.
            int numLines = 1; // if not WatchingReruns, run 1 at a time.

            // If we're watching the reruns, run all the lines at once.
            if (_showConvoTextImmediately)
            {
                // _lineIndex is 0 here, so one pass shows the whole conversation. After the pause
                // the loop waits for one more advance click (or an abort) before it ends.
                numLines = _activeConvo.Lines.Count;
            }

            // Run show lines.
            for (int lineIndex = 0; lineIndex < numLines; ++lineIndex)
            {
                // Get a reference to the current line.
                ConversationLine convoLine = _activeConvo.Lines[_lineIndex];

                // "Real Time" post, let's play a sound!
                if (!_showConvoTextImmediately)
                {
                    // JOEY and XEFROS posts play the send sound, and every other speaker plays the
                    // receive sound.
                    if(convoLine.SpeakerId == ConversationSpeaker.SpeakerIdTypes.JOEY || convoLine.SpeakerId == ConversationSpeaker.SpeakerIdTypes.XEFROS)
                    {
                        // Posting
                        GameManager.instance.PlayWorldSound(MessageSendSFX);
                    }
                    else
                    {
                        // Recieving
                        GameManager.instance.PlayWorldSound(MessageRecieveSFX);
                    }
                }

                // Show it!
                ShowConversationLine(convoLine);

                // Go to the next line.
                _lineIndex += 1;
            }

            // Wait a fraction of a second if we're showing lines all at once.
            if (_showConvoTextImmediately)
            {
                yield return new WaitForSeconds(0.5f);
                _showNextLine = false; // Need to default to 'false' because we may have clicked the button in between displaying old messages during Convo History.
            }
        }

        // Remove the posts that were scheduled when the corrupt signal came through (implies a Chirp post was abruptly halted)
        if (_abortConvo)
        {
            foreach (GameObject chirpPost in _newlyCreatedPosts)
            {
                Destroy(chirpPost);
            }
        }

        // Keep the posts if this was a "normal" convo ending.
        else
        {
            foreach (GameObject chirpPost in _newlyCreatedPosts)
            {
                _existingPosts.Add(chirpPost);
            }
        }

        // FinalOutcome and OnConversationEnd run both on a normal ending and after an abort.
        _newlyCreatedPosts.Clear();

        // Run the convos final outcome.
        _activeConvo.FinalOutcome.RunSequence();
        _activeConvo = null;

        // Let external listeners know the conversation has ended.
        OnConversationEnd?.Invoke();
    }


    #endregion


    #region // CHITTR REGION STUFF -----> FUNC -----> CALLBACKS

    // Handle when the player clicks the button to advance convos.
    public void OnAdvanceLineClick()
    {
        // In live mode each click shows exactly one more line.
        _showNextLine = true;
    }

    public void OnChittrShow()
    {
        // Loads conticks only. The history loads when a contick is clicked.
        LoadChittrConticks();
    }

    #endregion
    #region // CHITTR REGION STUFF -----> FUNC -----> BASE

    /// <summary>
    /// The first template with a matching SpeakerId wins. With no match nothing is created, and the
    /// line is not tracked.
    /// </summary>
    public void ShowConversationLine(ConversationLine convoLine)
    {
        // Search for the character that matches the Speaker Id of the convo line.
        ChittrPostAttributes matchedPostTemplate = null;
        foreach (ChittrPostAttributes template in ChittrPostPrefabs)
        {
            if (convoLine.SpeakerId == template.SpeakerId)
            {
                matchedPostTemplate = template;
                break;
            }
        }

        // If we couldnt' find the matching post template, this is a configuration error.
        if (matchedPostTemplate == null)
        {
            Debug.LogError("Chittr post template not found in conversation!");
            return;
        }

        // Keep the scroll view at the newest post.
        _forceScrollToBottom = true;

        // Create the new chittr post GO and initialize it from the template.
        GameObject postFromTemplate = CreateChittrPostFromTemplate(matchedPostTemplate, convoLine);

        // Add a game object to the "newly created posts" list in order.
        _newlyCreatedPosts.Add(postFromTemplate);

        // Scrolls now. _forceScrollToBottom repeats this on the next scroll change, for example
        // once the layout has grown to fit the new post.
        ChittrConvoScrollRect.verticalNormalizedPosition = 0;
        ChittrConvoScrollRect.verticalScrollbar.value = 0;
    }

    // Call back for any Chittr buttons being clicked.
    public void OnContickClick(ConversationSpeaker.SpeakerIdTypes contickId)
    {
        // Clicking the contick that is already active does nothing. Switching calls
        // ClearChittrHistory, which also stops any running conversation, before reloading.
        if(_activeSpeaker != contickId)
        {
            _activeSpeaker = contickId;
            ClearChittrHistory();
            LoadChittrConvoHistory();
        }
    }

    /// <summary>
    /// The copy takes its text colour from the template's bloodType colour. Every copy gets the
    /// same name with no counter.
    /// </summary>
    public GameObject CreateChittrPostFromTemplate(ChittrPostAttributes aTemplate, ConversationLine aLine)
    {
        ChittrPostAttributes newPost = Instantiate<ChittrPostAttributes>(aTemplate, ChittrConversationParent);

        // Update info.
        newPost.tmpText.text = aLine.LineText;
        newPost.tmpText.color = aTemplate.bloodType.color;
        newPost.bloodType.color = aTemplate.bloodType.color;
        newPost.NpcName.text = aTemplate.NpcName.text;
        newPost.handle.text = aTemplate.handle.text;
        newPost.heart.text = aTemplate.heart.text;
        newPost.spade.text = aTemplate.spade.text;
        newPost.diamond.text = aTemplate.diamond.text;

        newPost.name = newPost.NpcName.text + "_Post";

        return newPost.gameObject; 
    }


    #endregion
}
