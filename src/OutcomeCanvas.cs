/*
 * Runs an outcome graph as a sequence. RunOutcomeCanvas starts the CanvasUpdate coroutine, which
 * resets every node and queues input nodes whose condition holds. Then, each frame, it activates
 * queued nodes and follows their Immediate outputs. Nodes that have finished move to the finished
 * list, and their Actions_Finished, Confirm and Cancel outputs are followed. Three lists (to
 * activate, active, finished) are shared by the coroutine and ActivateConnections, and they keep a
 * node from being queued again while it is queued, active or finished. AbortCanvasRun flags the
 * loop and aborts active nodes; onComplete runs when the loop ends either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;

[CreateAssetMenu(fileName = "New Shared Outcome", menuName = "Adventure/Shared Outcome")]
// The actual Canvas
[NodeCanvasType("Outcome Sequence")]
public class OutcomeCanvas : NodeCanvas
{
    private bool _abortCanvas = false;
    private List<OutcomeBase> _nodesToActivate = new List<OutcomeBase>();
    private List<OutcomeBase> _activeNodes = new List<OutcomeBase>();
    private List<OutcomeBase> _finishedNodes = new List<OutcomeBase>();

    public override string canvasName { get { return "Outcome Sequence"; } }
    
    /// <summary>
    /// Refuses to start while an earlier run still has nodes queued or active. The finished list is
    /// not checked, because CanvasUpdate clears it.
    /// </summary>
    public void RunOutcomeCanvas(Action _onComplete)
    {
        if (_activeNodes.Count > 0 || _nodesToActivate.Count > 0)
        {
            Debug.LogWarning("Running outcome canvas with nodes still active, aborting run!");
            return;
        }
        _abortCanvas = false;
        AdventureCore.GameManager.instance.StartCoroutine(CanvasUpdate(_onComplete));
    }

    /// <summary>
    /// Only nodes in the active list are aborted. Queued nodes are dropped when the coroutine next
    /// checks the flag, after its yield.
    /// </summary>
    public void AbortCanvasRun()
    {
        _abortCanvas = true;
        foreach (var node in _activeNodes)
        {
            node.AbortNode();
        }
    }
    
    private IEnumerator CanvasUpdate(Action _onComplete)
    {
        _finishedNodes.Clear();
        _nodesToActivate.Clear();
        _activeNodes.Clear();

        // initialize each node in canvas and activate input nodes (if applicable)
        foreach (var inputNode in nodes)
        {
            OutcomeBase outcomeNode = inputNode as OutcomeBase;
            outcomeNode.InitForSequenceRun();
            if (outcomeNode.IsInput())
            {
                if (outcomeNode.ActivateCondition == null || outcomeNode.ActivateCondition.IsSatisfied)
                {
                    _nodesToActivate.Add(outcomeNode);
                }
                else
                {
                    outcomeNode.OnActivateFailed();
                    // Failed input nodes follow their Activate_Failed outputs right away, which
                    // can queue other nodes before the main loop starts.
                    ActivateConnections(outcomeNode, OutcomeConnectionType.Activate_Failed);
                }
            }
        }
        NodeEditor.RepaintClients();

        // main loop
        while (_activeNodes.Count > 0 || _nodesToActivate.Count > 0)
        {
            // activate any nodes
            List<OutcomeBase> activatedNodes = new List<OutcomeBase>();
            // Repeats because Immediate connections can queue more nodes, so whole chains start in
            // one frame. For A→B→C, the first pass starts A and queues B, the second starts B and
            // queues C, and the third starts C.
            while (_nodesToActivate.Count > 0)
            {
                foreach (var node in _nodesToActivate)
                {
                    _activeNodes.Add(node);
                    node.ActivateNode();
                    activatedNodes.Add(node);
                }
                // Cleared after the foreach because the list cannot change while it is being
                // enumerated.
                _nodesToActivate.Clear();

                foreach (var node in activatedNodes)
                {
                    ActivateConnections(node, OutcomeConnectionType.Immediate);
                }
            }
            
            // check finished nodes
            List<OutcomeBase> justFinished = new List<OutcomeBase>();
            // Finished nodes are collected first and removed afterwards, since removing from
            // _activeNodes during this loop would throw.
            foreach (var node in _activeNodes)
            {
                if (node.IsNodeFinished())
                {
                    justFinished.Add(node);
                }
            }
            foreach (var node in justFinished)
            {
                _activeNodes.Remove(node);
                _finishedNodes.Add(node);
                ActivateConnections(node, OutcomeConnectionType.Actions_Finished);
                // Confirm and Cancel are checked separately after Actions_Finished, so a node can
                // fire neither, one or both.
                if (node.WasConfirmChosen())
                {
                    ActivateConnections(node, OutcomeConnectionType.Confirm);
                }
                if (node.WasCancelChosen())
                {
                    ActivateConnections(node, OutcomeConnectionType.Cancel);
                }
            }
            
            // do it again
            yield return null;

            // early out
            if (_abortCanvas)
            {
                // Checked after the frame's yield, so the current frame's work is already done.
                // The break skips straight to the completion callback.
                _activeNodes.Clear();
                _nodesToActivate.Clear();
                break;
            }
        }
        
        // complete call
        if (_onComplete != null)
        {
            _onComplete.Invoke();
        }
    }

    /// <summary>
    /// Follows only outputs whose typeID equals the identifier for connectionType. A target that is
    /// not already queued, active or finished is queued if its condition holds; if not, it is
    /// marked failed and its Activate_Failed outputs are followed recursively.
    /// </summary>
    private void ActivateConnections(OutcomeBase node, OutcomeConnectionType connectionType)
    {
        foreach (var output in node.Outputs)
        {
            // check for connection type
            if (OutcomeConnections.GetOutcomeConnectionID(connectionType) == output.typeID)
            {
                foreach (var connection in output.connections)
                {
                    OutcomeBase outcomeNode = connection.body as OutcomeBase;
                    if (!_activeNodes.Contains(outcomeNode) &&
                        !_finishedNodes.Contains(outcomeNode) &&
                        !_nodesToActivate.Contains(outcomeNode))
                    {
                        if (outcomeNode.ActivateCondition == null || outcomeNode.ActivateCondition.IsSatisfied)
                        {
                            _nodesToActivate.Add(outcomeNode);
                        }
                        else
                        {
                            outcomeNode.OnActivateFailed();
                            ActivateConnections(outcomeNode, OutcomeConnectionType.Activate_Failed);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks at every node, reachable or not, for a scene-change action with a non-empty target
    /// whose node condition holds now.
    /// </summary>
    public bool HasExitOutcome()
    {
        foreach (var node in nodes)
        {
            if (node is OutcomeBase)
            {
                OutcomeBase outcome = node as OutcomeBase;
                foreach (var action in outcome.ActionsList)
                {
                    if (action is OutcomeActionChangeScene && !string.IsNullOrEmpty((action as OutcomeActionChangeScene).GoToScene))
                    {
                        if (outcome.ActivateCondition == null || outcome.ActivateCondition.IsSatisfied)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as HasExitOutcome, but for zoom actions with a set ZoomTarget.
    /// </summary>
    public bool HasCloseupOutcome()
    {
        foreach (var node in nodes)
        {
            if (node is OutcomeBase)
            {
                OutcomeBase outcome = node as OutcomeBase;
                foreach (var action in outcome.ActionsList)
                {
                    if (action is OutcomeActionZoom && (action as OutcomeActionZoom).ZoomTarget != null)
                    {
                        if (outcome.ActivateCondition == null || outcome.ActivateCondition.IsSatisfied)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan, but for conversation actions with a conversation to trigger.
    /// </summary>
    public bool HasConversation()
    {
        foreach (var node in nodes)
        {
            if (node is OutcomeBase)
            {
                OutcomeBase outcome = node as OutcomeBase;
                foreach (var action in outcome.ActionsList)
                {
                    if (action is OutcomeActionConversation && (action as OutcomeActionConversation).ConversationToTrigger != null)
                    {
                        if (outcome.ActivateCondition == null || outcome.ActivateCondition.IsSatisfied)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same test CanvasUpdate applies to input nodes, so it is true exactly when a run
    /// would queue at least one input node; an empty canvas gives false.
    /// </summary>
    public bool WillActivate()
    {
        foreach (var node in nodes)
        {
            if (node is OutcomeBase)
            {
                OutcomeBase outcome = node as OutcomeBase;
                if (outcome.IsInput())
                {
                    if (outcome.ActivateCondition == null || outcome.ActivateCondition.IsSatisfied)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
