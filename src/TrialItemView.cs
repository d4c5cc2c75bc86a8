/*
 * Binds one trial item to a UI button: it shows the item's icon, toggles a hint object and the
 * button's interactability, and on click passes itself to the owning TrialWindow. SetTrialItemData
 * supplies that window, so it must run before OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrialItemView : MonoBehaviour
{
    public Image Icon;
    public Button ItemButton;
    public GameObject TyziasHint;

    [HideInInspector]
    public TrialItemData ItemData;

    private TrialWindow _trialWindow;

    public void SetTrialItemData(TrialItemData itemData, TrialWindow trialWindow)
    {
        ItemData = itemData;
        _trialWindow = trialWindow;
        Icon.sprite = itemData.IconSprite;
    }

    public void SetTyziasHint(bool isActive)
    {
        TyziasHint.SetActive(isActive);
    }

    public void OnClick()
    {
        _trialWindow.SelectItem(this);
    }

    public void EnableButton()
    {
        ItemButton.interactable = true;
    }

    public void DisableButton()
    {
        ItemButton.interactable = false;
    }
}
