/*
 * Opens and closes Chittr through the game's HUD, and hides the Chittr canvas when the component
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;
using AdventureCore;

public class ChittrHandler : MonoBehaviour
{
    #region // HEADER -----------> VARIABLES
    #region // HEADER -----------> Public
    [Header("UI")]
    public GameObject chittrCanvas;
    public GameObject ChittrPost;

    [Header("Chittr Histories")]
    public ChittrConversationManager ChittrConvoManager;
    public ChittrProfileShower ChittrProfileShower;
    #endregion
    #endregion
    #region // HEADER -----------> MONO
    void Start()
    {
        chittrCanvas.SetActive(false); // Initially deactivate Chittr
    }

    void Update()
    {
    }



    #endregion

    #region // HEADER -----------> PUBLIC

    /// <summary>
    /// Opening is passed straight to the HUD; closing is ignored while the conversation manager
    /// still has an active conversation, which stays set from RunChittrConversation until its
    /// coroutine ends.
    /// </summary>
    public void ActivateChittr(bool isActive)
    {
        if (isActive)
        {
            GameManager.instance.Hud.ActivateChittr();
            return;
        }

        if (!isActive)
        {
            // can't leave during convo.
            if (ChittrConvoManager.GetActiveChittrConvo() != null) return;

            GameManager.instance.Hud.DeactivateChittr();
        }
    }



    public void ChittrMaker()
    {
    }
    #endregion
}
