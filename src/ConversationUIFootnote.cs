/*
 * Holds the footnote's text and background image references for other code to fill.
 */
using UnityEngine;

public class ConversationUIFootnote : MonoBehaviour
{
    public TMPro.TextMeshProUGUI Content;
    public UnityEngine.UI.Image BackgroundImage;
}
