/*
 * An outcome action that drives the HUD's Chittr handler, and only when that handler exists. It
 * can show or hide Chittr, select a speaker profile, run a conversation and reload history. With a
 * conversation set, it subscribes to the conversation manager's end event and finishes when that
 * fires, unsubscribing first. Without one, it finishes at once.
 */
using UnityEngine;
using AdventureCore;

public class OutcomeActionChittr : OutcomeActionBase
{
    public bool ShowChittr = false;
    public bool HideChittr = false;
    public Conversation ChittrConversation = null;
    public bool ShowAllTextImmediately = false;
    public bool UpdateChittrHistory = false;
    public ConversationSpeaker.SpeakerIdTypes SetActiveProfile = ConversationSpeaker.SpeakerIdTypes.None;

    public override string ActionName
    {
        get { return "Chittr"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionChittr>();
    }

    public override void RunAction()
    {
        ChittrHandler chittr = GameManager.instance.Hud.ChittrHandle;
        if ( chittr )
        {
            // A conversation forces Chittr visible, and showing wins over hiding when both flags
            // are set.
            if ( ChittrConversation != null || ShowChittr )
            {
                chittr.ActivateChittr( true );
            }
            else if ( HideChittr )
            {
                chittr.ActivateChittr( false );
            }

            if ( SetActiveProfile != ConversationSpeaker.SpeakerIdTypes.None )
            {
                chittr.ChittrProfileShower.ShowProfileEntry( SetActiveProfile );
                chittr.ChittrConvoManager.OnContickClick( SetActiveProfile );
            }

            if ( ChittrConversation != null )
            {
                // Subscribing before running ensures that an end raised during
                // RunChittrConversation is still caught.
                chittr.ChittrConvoManager.OnConversationEnd += this.OnConversationEnd;
                chittr.ChittrConvoManager.RunChittrConversation( ChittrConversation, ShowAllTextImmediately );
            }

            if ( UpdateChittrHistory )
            {
                GameManager.instance.Hud.LoadChittrHistory();
            }
        }

        // This is checked outside the handler test, so with a conversation but no handler nothing
        // subscribes and this action does not set its finished flag.
        if ( ChittrConversation == null )
        {
            this.OnActionFinished();
        }
    }

    void OnConversationEnd()
    {
        // Unsubscribing keeps later Chittr conversations from calling back into this action.
        GameManager.instance.Hud.ChittrHandle.ChittrConvoManager.OnConversationEnd -= this.OnConversationEnd;
        this.OnActionFinished();
    }

    public override void DrawAction()
    {
        if ( ShowChittr )
        {
            GUILayout.Label("Showing Chittr");
        }

        if ( HideChittr )
        {
            GUILayout.Label("Hiding Chittr");
        }

        if ( UpdateChittrHistory )
        {
            GUILayout.Label( "Updating Chittr History" );
        }

        if ( ChittrConversation != null )
        {
            GUILayout.Label("Show Chittr Convo: " + ChittrConversation );
        }

        if ( SetActiveProfile != ConversationSpeaker.SpeakerIdTypes.None )
        {
            GUILayout.Label("Setting selected profile to " + SetActiveProfile );
        }
    }
}
