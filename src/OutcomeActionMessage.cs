/*
 * Shows dialogue text when an outcome runs. RunAction picks its lines from the active verb's
 * interaction message, from an assigned InteractionMessageData, or from the inline Messages array,
 * in that priority. It runs them through ParseSpecialCharacters and queues them together with this
 * action. It finishes at once only when no lines are left. Create seeds one empty line so a new
 * node starts with an editable entry.
 */
using System;
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using AdventureCore;
using AdvancedInspector;

public class OutcomeActionMessage : OutcomeActionBase
{
    [TextFieldAttribute(TextFieldType.MULTILINE)]
    public string[] Messages;
    public bool loadFromVerb = false;
    public InteractionMessageData interactionData;
    private GUIStyle _messageStyle;

    public override string ActionName { get { return "Message"; } }

	public override OutcomeActionBase Create ()
	{
        var newAction = ScriptableObject.CreateInstance<OutcomeActionMessage>();
        newAction.AddNewLine();
        return newAction;
    }

    public override void RunAction ()
	{
        string[] textToParse;
        // loadFromVerb wins over interactionData, and Messages is used only when both of those are
        // off or unassigned.
        if (loadFromVerb == true)
        {
            textToParse = Verb.ActiveVerb.interactionMessage.GetText(Hero.ActiveHero);
        }
        else if (interactionData != null)
        {
            Debug.Log(interactionData);
            textToParse = interactionData.GetText(Hero.ActiveHero);
        }
        else
        {
            textToParse = Messages;
        }
        string[] messages =
            GameManager.instance.ParseSpecialCharacters(textToParse);
        if (messages != null && messages.Length > 0)
        {
            // OnActionFinished is not called on this path; this action is handed to the queue
            // together with the messages instead.
            GameManager.instance.QueueMessages(messages,
                this);
        }
        else
        {
            // A null or empty result finishes immediately, so the outcome chain does not stall on
            // nothing to show.
            OnActionFinished();
        }
    }

	public override void DrawAction ()
	{
		int msgSize = 0;
		if(Messages != null)
		{
			msgSize = Messages.Length;
		}
		GUILayout.Label("Message with " + msgSize + " lines.");
	}
    
    public void AddNewLine(string defaultText = "")
    {
        if (Messages == null)
        {
            Messages = new string[1];
        }
        else
        {
            // Each call grows the array by one and fills the new last slot, for example 2 lines
            // become 3.
            Array.Resize(ref Messages, Messages.Length + 1);
        }
        // string.Copy stores a separate string instance from the passed default.
        Messages[Messages.Length - 1] = string.Copy(defaultText);
    }

    // Cached styles
    private GUIStyle GetMessageStyle()
    {
        // The style is looked up once and cached; wordWrap is set on the style object that
        // GetStyle returns.
        if (_messageStyle == null)
        {
            _messageStyle = GUI.skin.GetStyle("TextArea");
            _messageStyle.wordWrap = true;
        }
        return _messageStyle;
    }
}
