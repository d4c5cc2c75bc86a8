/*
 * Shows or hides parts of the HUD when an outcome runs and can queue header messages. RunAction
 * applies each set flag in a fixed order through GameManager.instance.Hud. It then passes every
 * entry of HeaderMessages to the UIHeader component on a scene object named "HeaderMessage", and
 * then finishes. DrawAction lists the active flags as GUILayout labels.
 */
using AdventureCore;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "Action", menuName = "ScriptableObjects/Actions/OutcomeActionUI", order = 1)]
public class OutcomeActionUI : OutcomeActionBase
{
    #region Fields
    public bool ShowHUD;
    public bool HideHUD;
    public bool HideCurrentConvoLine;
    public bool HideHUDComplete;
    public bool ShowChalkboard;
    public bool HideChalkboard;

    public List<HeaderMessage> HeaderMessages = new List<HeaderMessage>();
    #endregion

    #region Properties
    public override string ActionName { get { return "UI"; } }
    #endregion

    #region Methods
    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionUI>();
    }

    public override void RunAction()
    {
        if(ShowHUD)
        {
            GameManager.instance.Hud.ShowHUD();
        }

        if(HideHUD)
        {
            GameManager.instance.Hud.HideHUD();
        }

        // Checked after ShowHUD and HideHUD, so it is the last HUD visibility call when several of
        // these flags are set.
        if(HideHUDComplete)
        {
            GameManager.instance.Hud.HideHUDComplete();
        }

        if(ShowChalkboard)
        {
            GameManager.instance.Hud.ShowChalkboard();
        }

        if(HideChalkboard)
        {
            GameManager.instance.Hud.HideChalkboard();
        }

        if(HideCurrentConvoLine)
        {
            var convoUi = GameManager.instance.Hud.GetActiveConversationUI();
            // Acts on whichever conversation UI is active at the moment the action runs.
            convoUi.HideLineWindows();
        }

        if(HeaderMessages != null)
        {
            // The display object is looked up by name on every run; if no object has that name,
            // the messages are dropped without an error.
            GameObject messageDisplay = GameObject.Find("HeaderMessage");
            if(messageDisplay != null)
            {
                var header = messageDisplay.GetComponent<AdventureCore.UIHeader>();
                // Messages are added in list order, and an empty list adds nothing.
                foreach(HeaderMessage m in HeaderMessages)
                {
                    header.AddNewMessage(m);
                }
            }
        }

        OnActionFinished();
    }

    public override void DrawAction()
    {
        if (ShowHUD)
        {
            GUILayout.Label("Showing HUD");
        }

        if (HideHUD)
        {
            GUILayout.Label("Hiding HUD");
        }

        if(HideHUDComplete)
        {
            GUILayout.Label("Hiding HUD complete");
        }

        if(ShowChalkboard)
        {
            GUILayout.Label("Showing chalkboard!");
        }

        if(HideChalkboard)
        {
            GUILayout.Label("Hiding chalkboard!");
        }

        if(HideCurrentConvoLine)
        {
            GUILayout.Label("Hiding current convo line!");
        }
    }
    #endregion
}
