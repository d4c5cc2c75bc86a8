/*
 * Handles the prompt about loading an act-one save: accepting swaps the prompt for the load
 * dialog, declining loads the default episode-one save, and CleanupAct1Load brings the prompt
 * back.
 */
using UnityEngine;

namespace AdventureCore
{
public class LoadEp1SaveDialog : MonoBehaviour {

    public LoadGameDialog Ep1LoadDialog;
    public GameObject Ep1LoadDialogBox;

    public void AcceptAct1SaveLoad()
    {
        Ep1LoadDialogBox.SetActive(false);
        Ep1LoadDialog.gameObject.SetActive(true);
    }

    public void DeclineAct1SaveLoad()
    {
        GameManager.instance.LoadEp1DefaultSave();
    }

    public void CleanupAct1Load()
    {
        Ep1LoadDialogBox.SetActive(true);
        Ep1LoadDialog.gameObject.SetActive(false);
    }
}
}
