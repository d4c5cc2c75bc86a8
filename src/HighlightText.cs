/*
 * Recolours the child Text to highlightedColor while the pointer is over this object and back to
 * normalColor on exit or on click. After a click the highlight is therefore cleared even while the
 * pointer is still over it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HighlightText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

    public Color normalColor;
    public Color highlightedColor;
    public Text text;

    private void Start()
    {
        // Replaces any Text assigned in the inspector with the first one found on this object or
        // its children.
        text = GetComponentInChildren<Text>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.color = highlightedColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        text.color = normalColor;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        text.color = normalColor;
    }
}
