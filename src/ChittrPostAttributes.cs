/*
 * Holds the UI references of one Chittr post prefab so code can fill in a clone's text and colors;
 * ChittrConversationManager also matches SpeakerId against each conversation line's speaker to
 * pick which prefab to clone.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ChittrPostAttributes : MonoBehaviour
{
    #region // HEADER -----------> VARIABLES

    // public UI refs 
    public Image bloodType;
    public Image profileIcon;
    public GameObject fifImage;

    // public images
    public Image[] testImageIcon;
    public int iconIndex;



    // public form objects
    public TextMeshProUGUI tmpText;
    public TextMeshProUGUI NpcName;
    public TextMeshProUGUI handle;
    public TextMeshProUGUI heart;
    public TextMeshProUGUI spade;
    public TextMeshProUGUI diamond;

    // Source speaker
    public ConversationSpeaker.SpeakerIdTypes SpeakerId;

    #endregion
}
