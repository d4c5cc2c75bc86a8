/*
 * Shows one character profile at a time: ShowProfileEntry destroys the profile and chirp clones
 * shown before, then clones the matching entry's profile under ProfileParent and each of its chirp
 * objects under ChirpParent, keeping the clones so the next call can remove them.
 */
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

public class ChittrProfileShower : MonoBehaviour
{
    #region // HEADER -----------> Classes
    // Define a class to track the starting profile settings that the player first views when turning on the Chittr app.
    [System.Serializable]
    public class ChittrProfileEntry
    {
        public ConversationSpeaker.SpeakerIdTypes speakerId;
        public GameObject Profile;
        public List<GameObject> ProfileChirps = new List<GameObject>();
    }
    #endregion

    public Transform ProfileParent;
    public Transform ChirpParent;
    public List<ChittrProfileEntry> ProfileEntries = new List<ChittrProfileEntry>();
    public ConversationSpeaker.SpeakerIdTypes StartingProfile = ConversationSpeaker.SpeakerIdTypes.TRIZZA;

    private List<GameObject> _activeChirps = new List<GameObject>();

    private ChittrProfileEntry _activeEntry = null;
    private GameObject _activeProfile = null;

    #region // PUBLIC ~ METHODS

    /// <summary>
    /// The first entry whose speakerId matches wins; if none matches, _activeEntry stays null after
    /// the clear and nothing is shown.
    /// </summary>
    public void ShowProfileEntry(ConversationSpeaker.SpeakerIdTypes speakerId)
    {
        ClearSelectedProfile();

        // Find the correct entry.
        foreach (ChittrProfileEntry entry in ProfileEntries)
        {
            if (speakerId == entry.speakerId)
            {
                _activeEntry = entry; break;
            }
        }

        // Open profile (copy) -> Chirp1 (copy) ---> Chirp2 (copy) ----> Chirp3 (copy)
        if (_activeEntry != null)
        {
            _activeProfile = Instantiate<GameObject>(_activeEntry.Profile, ProfileParent);

            // Chirps are cloned in list order, so the list order is the order in which they are
            // added under ChirpParent.
            foreach (GameObject chirp in _activeEntry.ProfileChirps)
            {
                GameObject clone = Instantiate<GameObject>(chirp, ChirpParent);
                _activeChirps.Add(clone);
            }
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old and new clones briefly coexist under
    /// their parents during the call that replaces them.
    /// </summary>
    private void ClearSelectedProfile()
    {
        // Erase the active profile
        if (_activeProfile != null) Destroy(_activeProfile);

        // Erase the chirps
        if (_activeChirps != null)
        {
            foreach (GameObject clone in _activeChirps)
            {
                Destroy(clone);
            }
            _activeChirps.Clear();
        }

        _activeEntry = null;
    }

    public void ShowDefaultProfile() { ShowProfileEntry(StartingProfile); }

    #endregion

    #region // UNITY ~ METHODS

    void Start()
    {

    }

    void Update()
    {
    }
    #endregion
}
