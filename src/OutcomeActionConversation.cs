/*
 * An outcome action that either shows a conversation on the HUD and waits for its end, or runs
 * immediate conversation effects and finishes. A fixed conversation takes precedence over
 * conditional ones. Either case subscribes to the HUD's end event and returns early, skipping the
 * party, end-active and line VFX options. OnConversationEnd unsubscribes before flagging the
 * action finished.
 */
using UnityEngine;
using NodeEditorFramework.Utilities;
using AdvancedInspector;
using AdventureCore;

public class OutcomeActionConversation : OutcomeActionBase
{
    [DontAllowSceneObject]
    public Conversation         ConversationToTrigger = null;

    public ConditionalConversation[] ConditionalConversations = null;

    public bool                 TriggerPartyConversation = false;
    public bool EndActiveConversation = false;
    public ConversationLine.LineVFXTypes LineVFXToPlay = ConversationLine.LineVFXTypes.None;

    public override string ActionName
    {
        get { return "Conversation"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionConversation>();
    }

    public override void RunAction()
    {
        if ( ConversationToTrigger != null ) 
        {
            GameManager.instance.Hud.OnConversationEnd += this.OnConversationEnd;
            GameManager.instance.Hud.ShowConversation( ConversationToTrigger );
            return;
        }

        // ConditionalConversations is read without a null check, so it must be assigned, even if
        // empty, for the later options to be reached.
        if ( ConditionalConversations.Length > 0 )
        {
            Debug.Log("Selecting conversation!");
            GameManager.instance.Hud.OnConversationEnd += this.OnConversationEnd;
            // If no condition holds, ShowConversation receives null.
            GameManager.instance.Hud.ShowConversation( AppropriateConditionalConversation );
            return;
        }

        if ( TriggerPartyConversation )
        {
            SceneManager.instance.TriggerHeroConversation();
        }

        if ( EndActiveConversation )
        {
            // This asks the active conversation UI to end after its next line; the action itself
            // finishes immediately rather than waiting.
            GameManager.instance.Hud.GetActiveConversationUI().EndConversationOnNexLine();
        }

        if ( LineVFXToPlay != ConversationLine.LineVFXTypes.None )
        {
            GameManager.instance.Hud.ScreenVFX.TriggerLineVFX( LineVFXToPlay );
        }

        this.OnActionFinished();
    }

    public override void DrawAction()
    {
        if ( ConversationToTrigger != null )
        {
            GUILayout.Label( "Show conversation: " + ConversationToTrigger );
        }

        if ( TriggerPartyConversation )
        {
            GUILayout.Label( "Trigger Party Conersation" );
        }

        if ( EndActiveConversation )
        {
            GUILayout.Label("Ends Active Conersation");
        }

        if ( LineVFXToPlay != ConversationLine.LineVFXTypes.None )
        {
            GUILayout.Label("Playing LineVFX!");
        }
    }

    void OnConversationEnd()
    {
        GameManager.instance.Hud.OnConversationEnd -= OnConversationEnd;
        this.OnActionFinished();
    }

    Conversation AppropriateConditionalConversation
    {
        // This returns the first entry whose condition is satisfied, in array order; for example,
        // with the second and third satisfied, the second one's conversation is used.
        get
        {
            if ( ConditionalConversations.Length == 0 ) { return null; }

            for ( int i = 0; i < ConditionalConversations.Length; ++i )
            {
                if ( ConditionalConversations[i].condition.IsSatisfied ) 
                {
                    return ConditionalConversations[i].conversation;
                }
            }

            return null;
        }
    }

}
