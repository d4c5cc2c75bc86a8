/*
 * Builds a Chittr post from values set in the inspector: ChittrPost first resolves the chosen
 * blood color and the chosen character's name and handle into this component's own fields, then
 * clones the post prefab under a parent and copies those values, the body text and the counts onto
 * the clone's ChittrPostAttributes. HexLibrary and NameLibrary write the fields bloodColor,
 * NpcName and handle, which ChittrPost reads right after, so they must run before the copy. Each
 * new post is moved to the first child slot and named with a running counter.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChittrPostMaker : MonoBehaviour
{

    #region // HEADER -----------> VARIABLES

    #region // HEADER -----------> PUBLIC
    [Header("DO NOT TOUCH || Script References || Component References")]
    [SerializeField] private ChittrPostAttributes postComponents;
    /// <summary>
    /// This component's own name and handle labels; NameLibrary writes them and ChittrPost copies
    /// their text to each clone, so for a speaker NameLibrary does not list they keep whatever text
    /// they last held.
    /// </summary>
    public TextMeshProUGUI NpcName;
    public TextMeshProUGUI handle;
    public Image currentIcon;
    /// <summary>
    /// Recolored on every ChittrPost call with the resolved blood color, separately from the
    /// bloodType image on the clone.
    /// </summary>
    public Image bloodTab;

    //Header colors that appear in chitter
    public enum BloodHeaderColor {None, JOEY, JUDE, BURGUNDY, BRONZE, OLIVE, LIME, RUST, GOLD, GREY, JADE, TEAL, BLUE, INDIGO, PURPLE, VIOLET, FUCHSIA}

    [Header("DO NOT TOUCH || Instantiated Object and Desired Parent")]
    [SerializeField] private GameObject ChittrPostPrefab;
    /// <summary>
    /// Clones are parented to this object's transform.
    /// </summary>
    [SerializeField] private GameObject ChittrPostParent;

    [Header("Poster Details")]
    [Tooltip("Select the Character")]
    public ConversationSpeaker.SpeakerIdTypes Character_ID;

    [Tooltip("Select the color of the Characters BloodTabColor")]
    public BloodHeaderColor BloodColor;
    /// <summary>
    /// Derived value: HexLibrary overwrites it at the start of every ChittrPost, so setting it
    /// anywhere else has no effect on the next post.
    /// </summary>
    [HideInInspector] public Color32 bloodColor;

    [Tooltip("is This Post a .FIF type? or a post with a picture? If yes, then check this box!")]
    [SerializeField] private bool makeIntoFIF;

    [Header("Post's Text")]
    [Tooltip("This is the body of text that goes in the post")]
    [SerializeField,Multiline] private string chirpText;

    [Header("Flavor Stuff")]
    [SerializeField] private int heartCount;
    [SerializeField] private int diamondCount;
    [SerializeField] private int spadeCount;
    
    #endregion

    #region // HEADER -----------> PRIVATE ~ OTHER

    /// <summary>
    /// Per-instance counter appended to clone names; it starts at 0 and rises by one after each
    /// post, so two posts in a row get the suffixes _Post_0 and _Post_1.
    /// </summary>
    private int cloneNumber = 0;
    private Image[] profileIconLibrary;
    private int iconLibraryIndex;

    #endregion
    #endregion
    #region // HEADER -----------> FUNC -----> LIBRARIES

    #region // HEADER -----------> FUNC -----> HEX LIBRARY
    /// <summary>
    /// Maps BloodColor to an opaque Color32, with alpha 255 in every case, and stores it in
    /// bloodColor. JUDE shares the default branch, so it, any enum value without its own case and
    /// any member added later all come out white, the same as None.
    /// </summary>
    public void HexLibrary() // Please, only change the Hex Codes in the HexLibrary
    {
        switch (BloodColor)
        {
            case BloodHeaderColor.None:
                bloodColor = new Color32(255, 255, 255, 255);
                break;
            case BloodHeaderColor.RUST:
                bloodColor = new Color32(187, 10, 10, 255);
                break;
            case BloodHeaderColor.GREY:
                bloodColor = new Color32(123, 123, 123, 255);
                break;
            case BloodHeaderColor.JOEY:
                bloodColor = new Color32(122, 218, 255, 255);
                break;
            case BloodHeaderColor.BURGUNDY:
                bloodColor = new Color32(141, 0, 10, 255);
                break;
            case BloodHeaderColor.BRONZE:
                bloodColor = new Color32(205, 127, 50, 255);
                break;
            case BloodHeaderColor.GOLD:
                bloodColor = new Color32(171, 171, 26, 255);
                break;
            case BloodHeaderColor.LIME:
                bloodColor = new Color32(118, 149, 26, 255);
                break;
            case BloodHeaderColor.OLIVE:
                bloodColor = new Color32(72, 118, 27, 255);
                break;
            case BloodHeaderColor.JADE:
                bloodColor = new Color32(94, 150, 94, 255);
                break;
            case BloodHeaderColor.TEAL:
                bloodColor = new Color32(26, 143, 143, 255);
                break;
            case BloodHeaderColor.BLUE:
                bloodColor = new Color32(26, 84, 143, 255);
                break;
            case BloodHeaderColor.INDIGO:
                bloodColor = new Color32(26, 56, 208, 255);
                break;
            case BloodHeaderColor.PURPLE:
                bloodColor = new Color32(87, 35, 140, 255);
                break;
            case BloodHeaderColor.VIOLET:
                bloodColor = new Color32(121, 26, 121, 255);
                break;
            case BloodHeaderColor.FUCHSIA:
                bloodColor = new Color32(163, 26, 95, 255);
                break;
            case BloodHeaderColor.JUDE:
            default:
                bloodColor = new Color32(255, 255, 255, 255);
                break;
        }
    }
    #endregion
    #region // HEADER -----------> FUNC -----> NAME LIBRARY
    /// <summary>
    /// Writes the display name and handle for Character_ID into NpcName and handle. None and any
    /// speaker without a case assign nothing, so the labels keep their previous text: a post for
    /// such a speaker carries the name of the last listed character used, or whatever text the
    /// labels started with.
    /// </summary>
    public void NameLibrary() // for each case you need to go to the individual asset folders and collect their name/handle info
    {
        switch (Character_ID)
        {
            case ConversationSpeaker.SpeakerIdTypes.JOEY:
                NpcName.text = "JOEY";
                handle.text = "@JYEE";
                break;
            case ConversationSpeaker.SpeakerIdTypes.CHARUN:
                NpcName.text = "CHARUN";
                handle.text = "@CHUN";
                break;
            case ConversationSpeaker.SpeakerIdTypes.ZEBEDE:
                NpcName.text = "ZEBEDE";
                handle.text = "@ZBD";
                break;
            case ConversationSpeaker.SpeakerIdTypes.FOLYKL:
                NpcName.text = "FOLYKL";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.ZEBRUH:
                NpcName.text = "ZEBRUH";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.CHIXIE:
                NpcName.text = "CHIXIE";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.FOZZER:
                NpcName.text = "FOZZER";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.DIEMEN:
                NpcName.text = "DIEMEN";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.MARSTI:
                NpcName.text = "MARSTI";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.SKYLLA:
                NpcName.text = "SKYLLA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.VIKARE:
                NpcName.text = "VIKARE";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.AZDAJA:
                NpcName.text = "AZDAJA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.CIRAVA:
                NpcName.text = "CIRAVA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.KUPRUM:
                NpcName.text = "KUPRUM";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.KONYYL:
                NpcName.text = "KONYYL";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.POLYPA:
                NpcName.text = "POLYPA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.BOLDIR:
                NpcName.text = "BOLDIR";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.LANQUE:
                NpcName.text = "LANQUE";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.BRONYA:
                NpcName.text = "BRONYA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.LYNERA:
                NpcName.text = "LYNERA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.WANSHI:
                NpcName.text = "WANSHI";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.DARAYA:
                NpcName.text = "DARAYA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.MARVUS:
                NpcName.text = "MARVUS";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.TYZIAS:
                NpcName.text = "TYZIAS";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.TEGIRI:
                NpcName.text = "TEGIRI";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.STELSA:
                NpcName.text = "STELSA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.TAGORA:
                NpcName.text = "TAGORA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.TIRONA:
                NpcName.text = "TIRONA";
                handle.text = "@Needs Handle";
                break;
            case ConversationSpeaker.SpeakerIdTypes.None:
                break;
            default:
                break;
        }
    }
    #endregion
    #endregion

    #region // HEADER -----------> FUNC -----> CHITTER POST

    #region // HEADER -----------> FUNC -----> MAIN

    /// <summary>
    /// Order matters: the two library calls refresh bloodColor, NpcName and handle before they are
    /// read below; skipping them would stamp the clone with values from the previous call or the
    /// inspector defaults.
    /// </summary>
    public void ChittrPost()
    {
        // call the libraries,
        HexLibrary();
        NameLibrary();

        // instantiate the prefab with these parameters/libraries,
        GameObject _chittrPost = Instantiate(ChittrPostPrefab, ChittrPostParent.transform);

        // update the object with the current settings.
        ChittrPostAttributes cia = _chittrPost.GetComponent<ChittrPostAttributes>();
        // The body text is tinted with the same color as the clone's bloodType image.
        cia.tmpText.text = chirpText;
        cia.tmpText.color = bloodColor;
        _chittrPost.GetComponent<ChittrPostAttributes>().bloodType.color = bloodColor;
        bloodTab.color = bloodColor;
        _chittrPost.GetComponent<ChittrPostAttributes>().NpcName.text = NpcName.text;
        _chittrPost.GetComponent<ChittrPostAttributes>().handle.text = handle.text;

        ChittrPostAttributes cGA = _chittrPost.GetComponent<ChittrPostAttributes>();
        ChittrPostAttributes cGA2 = _chittrPost.GetComponent<ChittrPostAttributes>();
        ChittrPostAttributes cGA3 = _chittrPost.GetComponent<ChittrPostAttributes>();

        cGA.heart.text = heartCount.ToString();
        cGA2.spade.text = spadeCount.ToString();
        cGA3.diamond.text = diamondCount.ToString();

        // Sibling index 0 places the clone before every post already under the parent, so the
        // newest post comes first in the hierarchy order that a layout follows.
        _chittrPost.transform.SetSiblingIndex(0);
        // The name joins the resolved display name with the counter, so the third post from this
        // component ends in _Post_2.
        _chittrPost.name = NpcName.text + "_Post_" + cloneNumber;
        cloneNumber++;

        if (makeIntoFIF)
        {
            _chittrPost.GetComponent<ChittrPostAttributes>().fifImage.SetActive(true);
        }

    }
    #endregion
    

    #endregion
}
