/*
 * Holds a start delay, an activation condition and a list of outcome actions, and both edits them
 * in the node editor and runs them at play time. A run starts with ActivateNode, which hosts the
 * NodeUpdate coroutine on the game manager. NodeUpdate resets each action and, if there is a
 * delay, waits it out while registered as pending with the scene manager. It then fires every
 * action and polls each frame until all report finished, then starts the fade coroutine. Over a
 * run the node box style goes from active to recently active to was-active, or to failed when
 * OnActivateFailed is called. NodeGUI lays out inputs, outputs, the condition and the actions, and
 * recomputes the node rect after every draw.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AdventureCore;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;

[Node(false, "Outcome/Outcome Node")]
public class OutcomeBase : Node
{
    /// <summary>
    /// Serves as the node type id and as the asset name given to new instances in Create.
    /// </summary>
    public const string ID = "Outcome";
    public override string GetID { get { return ID; } }
    public override bool AllowRecursion { get { return false; } }

    // properties
    public float StartDelay;
    /// <summary>
    /// Null means the node has no condition: it always activates, and DrawConditions shows "None".
    /// A condition with more than 4 tests makes CalcNodeSize add 100 to the height.
    /// </summary>
    public Condition ActivateCondition;
    /// <summary>
    /// Entries can be null. Running and sizing skip them, and NodeGUI removes them with a warning.
    /// </summary>
    public List<OutcomeActionBase> ActionsList = new List<OutcomeActionBase>();

    // running node
    protected bool _allActionsFinished = false;
    /// <summary>
    /// Seconds the recently-active style stays up before NodeWasActiveFader switches to the
    /// was-active style; counted down by Time.deltaTime.
    /// </summary>
    private float _nodeFadeOutLength = 3f;
    private float _nodeFadeTimer;
    /// <summary>
    /// Set by AbortNode and cleared by ActivateNode and InitForSequenceRun. It is read after the
    /// start delay and in RunOutcomeActions; the loop that waits for actions to finish does not
    /// read it.
    /// </summary>
    private bool _abortNodeRun = false;

    // activator styles
    private static GUIStyle _activeStyle = null;                // active running style
    /// <summary>
    /// The styles are static, so all outcome nodes share them. They are built lazily by
    /// CreateRuntimeStyles on the first NodeGUI call.
    /// </summary>
    private static GUIStyle _recentlyActiveStyle = null;        // color that fades after execution
    private static GUIStyle _wasActiveStyle = null;             // came & went style
    private static GUIStyle _failedToActivateStyle = null;      // this style displays if conditions failed

    /// <summary>
    /// False from the start of each NodeUpdate until every non-null action reports finished, so it
    /// reflects only the latest run.
    /// </summary>
    public bool IsNodeFinished()
    {
        return _allActionsFinished;
    }

    /// <summary>
    /// True if any non-null action reports a confirm choice. OutcomeCanvas reads this, and
    /// WasCancelChosen, after the node finishes; both are checked separately, so both can be true
    /// at once.
    /// </summary>
    public bool WasConfirmChosen()
    {
        foreach (var action in ActionsList)
        {
            if (action && action.WasConfirmChosen())
            {
                return true;
            }
        }
        return false;
    }

    public bool WasCancelChosen()
    {
        foreach (var action in ActionsList)
        {
            if (action && action.WasCancelChosen())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only raises the flag. A running NodeUpdate acts on it at its next check.
    /// </summary>
    public void AbortNode()
    {
        _abortNodeRun = true;
    }

    /// <summary>
    /// Clears the abort flag so an earlier AbortNode does not cancel this run. The coroutine runs
    /// on GameManager.instance because a ScriptableObject node cannot host coroutines itself.
    /// </summary>
    public void ActivateNode()
    {
        _nodeBoxStyle = _activeStyle;
        _abortNodeRun = false;
        GameManager.instance.StartCoroutine(NodeUpdate());
        NodeEditor.RepaintClients();
    }

    /// <summary>
    /// Only changes the box style; no coroutine starts and no actions run.
    /// </summary>
    public void OnActivateFailed()
    {
        _nodeBoxStyle = _failedToActivateStyle;
    }

    public void InitForSequenceRun()
    {
        _nodeBoxStyle = null;
        _nodeFadeTimer = 0;
        _abortNodeRun = false;
    }

    /// <summary>
    /// The new node takes its position from pos. Its size comes from CalcNodeSize called on this
    /// instance, so it reflects this node's inputs, outputs, condition and actions.
    /// </summary>
    public override Node Create(Vector2 pos)
    {
        OutcomeBase newOutcomeNode = ScriptableObject.CreateInstance<OutcomeBase>();
        newOutcomeNode.name = ID;
        newOutcomeNode.rect = CalcNodeSize(pos);
        return newOutcomeNode;
    }

    /// <summary>
    /// Runs on GameManager.instance via ActivateNode. Each run must reset the actions first so
    /// finish and choice flags from an earlier run are not read again.
    /// </summary>
    private IEnumerator NodeUpdate()
    {
        // clear finished check
        _allActionsFinished = false;
        
        // clear outcome actions
        foreach (var action in ActionsList)
        {
            if (action)
            {
                action.ResetAction();
            }
        }

        // start delay
        if (StartDelay > 0)
        {
            // The node is listed as pending with the scene manager only while the delay is
            // counting.
            SceneManager.instance.AddPendingOutcome(this);
            yield return new WaitForSeconds(StartDelay);
            if (_abortNodeRun)
            {
                // An abort during the delay ends the coroutine here: RemovePendingOutcome, the
                // actions and the fade are all skipped.
                yield break;
            }
            SceneManager.instance.RemovePendingOutcome(this);
        }

        // run actions, brah
        RunOutcomeActions();

        // wait until all actions are finished
        while (true)
        {
            // Recomputed every frame, and null actions count as finished. Example: for [A
            // finished, null, B running], the check breaks at B with false, and the loop tries
            // again next frame.
            bool allActionsFinished = true;
            foreach (var action in ActionsList)
            {
                if (action && !action.IsActionFinished())
                {
                    allActionsFinished = false;
                    break;
                }
            }
            if (allActionsFinished)
            {
                // Set before the fade starts, so OutcomeCanvas can see the finish on its next poll
                // while the fade is still running.
                _allActionsFinished = true;
                break;
            }
            // Waits one frame before polling again.
            yield return null;
        }

        // start fading activator node
        GameManager.instance.StartCoroutine(NodeWasActiveFader());
        NodeEditor.RepaintClients();
    }

    /// <summary>
    /// Calls RunAction on each non-null action in list order without waiting between them;
    /// NodeUpdate does the waiting.
    /// </summary>
    private void RunOutcomeActions()
    {
        if (_abortNodeRun)
        {
            return;
        }
        foreach (var action in ActionsList)
        {
            if (action)
            {
                action.RunAction();
            }
        }
    }
    
    protected override void NodeGUI()
    {
        // The styles are created on the first draw because they read GUI.skin.
        if (_activeStyle == null)
        {
            CreateRuntimeStyles();
        }

        DrawInputsAndOutputs ();

        GUILayout.Space(20f);

        // show conditions
        DrawConditions();

        GUILayout.Space(20f);

        // start outcome action area
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Outcome Actions", NodeEditorGUIUtility.GetCenteredTextStyle());
        if (GUILayout.Button("+", GUILayout.MaxWidth(NodeEditorGUIUtility._DeleteXButtonMaxWidth)))
        {
            ShowAddActionMenu();
        }
        GUILayout.EndHorizontal();

        // drawing actions
        int actionToDelete = -1;
        // Deletions are only recorded during the loop and applied after it, so the list is not
        // changed while it is walked by index. Only the last index per pass is kept: with null
        // actions at 1 and 3, index 3 goes this frame and index 1 on the next draw.
        int actionToConfirmDelete = -1;
        for (int iAction = 0; iAction < ActionsList.Count; iAction++)
        {
            var currentAction = ActionsList[iAction];
            if (currentAction)
            {
                // delete action button
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("X", GUILayout.MaxWidth(NodeEditorGUIUtility._DeleteXButtonMaxWidth)))
                {
                    actionToConfirmDelete = iAction;
                }
                // An empty label drawn in the horizontal slider style acts as a separator line.
                GUILayout.Label("", GUI.skin.horizontalSlider);
                GUILayout.EndHorizontal();

                // title
                GUILayout.Label(currentAction.ActionName, NodeEditorGUIUtility.GetCenteredBoldTextStyle());

                // draw action
                currentAction.DrawAction();

                // action spacer
                GUILayout.Label("", GUI.skin.horizontalSlider);
                GUILayout.Space(10);
            }
            else
            {
                Debug.LogWarning("NULL outcome action found!  Removing action automatically!");
                actionToDelete = iAction;
            }
        }
        if (actionToDelete != -1)
        {
            DeleteAction(actionToDelete);
        }
        if (actionToConfirmDelete != -1)
        {
            // An action deleted by the user goes through a confirmation box, while null entries
            // above are removed at once.
            ShowDeleteActionConfirmation(actionToConfirmDelete);
        }

        // end outcome actions area
        GUILayout.EndVertical();
        // Recomputed on every draw so the node follows its actions' current sizes.
        UpdateNodeSize();
    }

    /// <summary>
    /// Hands the actions to the framework as the node's owned ScriptableObjects.
    /// </summary>
    public override ScriptableObject[] GetScriptableObjects()
    {
        return ActionsList.ToArray();
    }

    protected override void CopyScriptableObjects(Func<ScriptableObject, ScriptableObject> replaceSerializableObject)
    {
        for (int iAction = 0; iAction < ActionsList.Count; iAction++)
        {
            // Swaps each action for the object the framework supplies. If the result is not an
            // OutcomeActionBase it becomes null, and NodeGUI then removes it.
            ActionsList[iAction] = replaceSerializableObject.Invoke(ActionsList[iAction]) as OutcomeActionBase;
        }
    }

    private void ShowAddActionMenu()
    {
        GenericMenu menu = new GenericMenu();
        // Menu entries are type names; the chosen name is passed back as userData to AddNewAction.
        string[] outcomeActions = OutcomeActionBase.GetAvailableOutcomeActions().ToArray();
        foreach (var actionType in outcomeActions)
        {
            menu.AddItem(new GUIContent(actionType), false, AddNewAction, actionType);
        }
        // Opens at the last mouse click position of the canvas's first editor state.
        menu.ShowRaw(NodeEditor.curNodeCanvas.editorStates [0].lastMouseClickPos, 40f);
    }

    private void AddNewAction(object actionType)
    {
        // Confirm Dirty
        NodeEditorGUIUtility.MarkObjectDirty (this, "Add Action");

        // Builds the action from the type name chosen in ShowAddActionMenu.
        var newOutcomeAction = OutcomeActionBase.CreateNewOutcomeAction(actionType as string);
        ActionsList.Add(newOutcomeAction);

        UpdateNodeSize();

        // Tells the framework about the new action after it is already in ActionsList.
        NodeEditorCallbacks.IssueOnNodeObjectAdded(this, newOutcomeAction);
    }

    private void ShowDeleteActionConfirmation(int index)
    {
        // The index is captured when X is clicked and comes back as data to DeleteAction only if
        // the user confirms.
        ConfirmationBox confirmBox =
            new ConfirmationBox("Delete Action", "Are you sure you want to delete this " + ActionsList[index].ActionName + " action?",
                DeleteAction, onCancel: null, data: index);
        confirmBox.Show();
    }

    private void DeleteAction(object indexData)
    {
        // indexData is the boxed int that ShowDeleteActionConfirmation passed in.
        int index = (int) indexData;

        // Confirm Dirty
        NodeEditorGUIUtility.MarkObjectDirty (this, "Delete Action");

        var deletedAction = ActionsList[index];
        // The action is removed from the list before it is destroyed, so the list never holds a
        // destroyed object. Passing true to DestroyImmediate allows destroying it when it is an
        // asset.
        ActionsList.RemoveAt(index);
        DestroyImmediate(deletedAction, true);

        UpdateNodeSize();
    }

    private void AddNewInput(object connectionType)
    {
        // Confirm Dirty
        NodeEditorGUIUtility.MarkObjectDirty(this, "Add Input");
        
        string connectionName = connectionType as string;
        // The chosen connection identifier serves as both the knob's name and its type.
        NodeInput newInput = CreateInput(connectionName, connectionName);

        UpdateNodeSize();
        NodeEditor.RepaintClients();
        NodeEditorCallbacks.IssueOnAddNodeKnob(newInput);
    }

    private void AddNewOutput(object connectionType)
    {
        // Confirm Dirty
        NodeEditorGUIUtility.MarkObjectDirty(this, "Add Output");

        string connectionName = connectionType as string;
        // As with inputs, the identifier is both name and type, and ActivateConnections in
        // OutcomeCanvas matches on that type.
        NodeOutput newOutput = CreateOutput(connectionName, connectionName);

        UpdateNodeSize();
        NodeEditor.RepaintClients();
        NodeEditorCallbacks.IssueOnAddNodeKnob(newOutput);
    }

    private void ShowDeleteInputConfirmation(int index)
    {
        ConfirmationBox confirmBox = 
            new ConfirmationBox("Delete Input", "Are you sure you want to delete this " + Inputs[index].typeID + " input?",
                DeleteInput, onCancel: null, data: index);
        confirmBox.Show();
    }

    private void ShowDeleteOutputConfirmation(int index)
    {
        ConfirmationBox confirmBox =
            new ConfirmationBox("Delete Output", "Are you sure you want to delete this " + Outputs[index].typeID + " output?",
                DeleteOutput, onCancel: null, data: index);
        confirmBox.Show();
    }

    private void DeleteInput(object indexObj)
    {
        int index = (int) indexObj;

        // Confirm Dirty
        NodeEditorGUIUtility.MarkObjectDirty(this, "Delete Input");

        // indexObj is the boxed index from ShowDeleteInputConfirmation.
        Inputs [index].Delete();

        UpdateNodeSize();
        NodeEditor.RepaintClients();
    }

    private void DeleteOutput(object indexObj)
    {
        int index = (int) indexObj;

        // Confirm Dirty
        NodeEditorGUIUtility.MarkObjectDirty(this, "Delete Output");

        Outputs [index].Delete();

        UpdateNodeSize();
        NodeEditor.RepaintClients();
    }

    private void UpdateNodeSize()
    {
        // Keeps the current position and recomputes only the size.
        rect = CalcNodeSize(new Vector2(rect.x, rect.y));
    }

    private Rect CalcNodeSize(Vector2 pos)
    {
        // Starts at 300x150. The taller side of inputs or outputs adds one connection height per
        // knob, then a fixed 55 is added. Example: no knobs, no condition, one 200x80 action gives
        // a width of 300+200=500 and a height of 150+55+80+10=295.
        Rect newRect = new Rect(pos.x, pos.y, 300, 150);
        int inputOutputCount = Mathf.Max(Inputs.Count, Outputs.Count);
        newRect.height += inputOutputCount * NodeEditorGUIUtility._NodeConnectionHeight;
        newRect.height += 55;

        if (ActivateCondition != null &&
            ActivateCondition.GetNumConditionTests() > 4)
        {
            newRect.height += 100;
        }

        foreach (var outcomeAction in ActionsList)
        {
            if (outcomeAction)
            {
                Rect actionSize = outcomeAction.GetSize();
                // Action widths add up rather than taking the widest, and each action also adds 10
                // of height for its spacer.
                newRect.width += actionSize.width;
                newRect.height += actionSize.height + 10;
            }
        }
        return newRect;
    }

    private void DrawConditions()
    {
        GUILayout.BeginVertical();
        if (StartDelay > 0)
        {
            GUILayout.Label("Start delay: " + StartDelay + " seconds.", NodeEditorGUIUtility.GetCenteredTextStyle());
        }
        GUILayout.Label("Activate Condition:", NodeEditorGUIUtility.GetCenteredTextStyle());
        // A condition whose ToString is empty is treated the same as none.
        if (ActivateCondition == null || string.IsNullOrEmpty(ActivateCondition.ToString()))
        {
            GUILayout.Label("None");
        }
        else
        {
            GUILayout.Label(ActivateCondition.GetFormattedString(), NodeEditorGUIUtility.GetWordWrapStyle());
        }
        GUILayout.EndVertical();
    }

    private void DrawInputsAndOutputs()
    {
        GUILayout.BeginHorizontal();

        // Inputs
        GUILayout.BeginVertical(GUILayout.MaxWidth(rect.width / 2));
        GUILayout.Label("Inputs", NodeEditorGUIUtility.GetCenteredTextStyle());
        if (GUILayout.Button("Add Input"))
        {
            OutcomeConnections.ShowOutcomeConnectionMenu(AddNewInput, NodeEditor.curNodeCanvas.editorStates[0].lastMouseClickPos);
        }
        int inputToDelete = -1;
        for (int iInput = 0; iInput < Inputs.Count; iInput++)
        {
            GUILayout.BeginHorizontal();
            NodeInput newInput = Inputs[iInput];
            // Unconnected inputs show their type id, and connected ones show their name.
            if (newInput.connection == null)
            {
                GUILayout.Label(newInput.typeID);
            }
            else
            {
                GUILayout.Label(newInput.name);
            }
            InputKnob(iInput);
            if (GUILayout.Button("X", GUILayout.MaxWidth(NodeEditorGUIUtility._DeleteXButtonMaxWidth)))
            {
                inputToDelete = iInput;
            }
            GUILayout.EndHorizontal();
        }
        // Like action deletion, this is deferred until the loop is done and confirmed in a box.
        if (inputToDelete != -1)
        {
            ShowDeleteInputConfirmation(inputToDelete);
        }
        GUILayout.EndVertical();
                                                                
        // Outputs
        GUILayout.BeginVertical(GUILayout.MaxWidth(rect.width / 2));
        GUILayout.Label("Outputs", NodeEditorGUIUtility.GetCenteredTextStyle());
        if (GUILayout.Button("Add Output"))
        {
            OutcomeConnections.ShowOutcomeConnectionMenu(AddNewOutput, NodeEditor.curNodeCanvas.editorStates[0].lastMouseClickPos);
        }
        int outputToDelete = -1;
        for (int iOutput = 0; iOutput < Outputs.Count; iOutput++)
        {
            GUILayout.BeginHorizontal();
            NodeOutput currentOutput = Outputs[iOutput];
            currentOutput.DisplayLayout();
            if (GUILayout.Button("X", GUILayout.MaxWidth(NodeEditorGUIUtility._DeleteXButtonMaxWidth)))
            {
                outputToDelete = iOutput;
            }
            GUILayout.EndHorizontal();
        }
        if (outputToDelete != -1)
        {
            ShowDeleteOutputConfirmation(outputToDelete);
        }
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
    }
    
    /// <summary>
    /// Example: with the default 3-second length at 60 frames per second, the recently-active style
    /// lasts about 180 frames. The editor is repainted only when the style switches.
    /// </summary>
    private IEnumerator NodeWasActiveFader()
    {
        // start fading...
        _nodeFadeTimer = _nodeFadeOutLength;
        _nodeBoxStyle = _recentlyActiveStyle;

        // fade out
        while (_nodeFadeTimer > 0f)
        {
            // do it again
            yield return null;

            // clock time
            _nodeFadeTimer -= Time.deltaTime;
        }
        _nodeBoxStyle = _wasActiveStyle;
        NodeEditor.RepaintClients();
    }
    
    private void CreateRuntimeStyles()
    {
        // The fill colour comes from pixel (0,0) of the current box background, so the styles
        // match the skin. Each style is a 4x4 texture with a one-pixel border colour.
        Color colorEmpty = GUI.skin.box.normal.background.GetPixel(0, 0);
        _activeStyle = new GUIStyle(GUI.skin.box);
        _activeStyle.normal.background = NodeEditorGUIUtility.MakeTexWithBorder(4, 4, colorEmpty, 
            new RectOffset(1, 1, 1, 1), Color.green);
        _recentlyActiveStyle = new GUIStyle(GUI.skin.box);
        _recentlyActiveStyle.normal.background = NodeEditorGUIUtility.MakeTexWithBorder(4, 4, colorEmpty,
            new RectOffset(1, 1, 1, 1), new Color(1, 0.47f, 0));
        _wasActiveStyle = new GUIStyle(GUI.skin.box);
        // The was-active fill is the same colour at alpha 0.25, so finished nodes look faded.
        Color transColor = new Color(colorEmpty.r, colorEmpty.g, colorEmpty.b);      
        transColor.a = 0.25f;
        _wasActiveStyle.normal.background = NodeEditorGUIUtility.MakeTexWithBorder(4, 4, transColor,
            new RectOffset(1, 1, 1, 1), new Color(0.51f, 0, 0));
        _failedToActivateStyle = new GUIStyle(GUI.skin.box);
        _failedToActivateStyle.normal.background = NodeEditorGUIUtility.MakeTexWithBorder(4, 4, colorEmpty,
            new RectOffset(1, 1, 1, 1), Color.red);
    }
}
