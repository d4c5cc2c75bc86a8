// Stand-in for the Node Editor Framework's NodeEditor and NodeEditorCallbacks (the framework is not available here; no editor window exists).
using System;
using UnityEngine;

namespace NodeEditorFramework
{
    public static class NodeEditor
    {
        public static NodeCanvas curNodeCanvas;
        public static NodeEditorState curEditorState;
        public static event Action ClientRepaints;

        // The editor window's draw pass over a canvas: each node lays out its GUI (IMGUI draws nothing here).
        public static void DrawCanvas(NodeCanvas nodeCanvas, NodeEditorState editorState)
        {
            curNodeCanvas = nodeCanvas;
            curEditorState = editorState;
            foreach (Node node in nodeCanvas.nodes.ToArray())
            {
                node.DrawNode();
            }
        }

        public static void RepaintClients()
        {
            ClientRepaints?.Invoke();
        }
    }

    public static class NodeEditorCallbacks
    {
        public static event Action<Node, ScriptableObject> OnNodeObjectAdded;
        public static event Action<NodeKnob> OnAddNodeKnob;

        public static void IssueOnNodeObjectAdded(Node node, ScriptableObject addedObject)
        {
            OnNodeObjectAdded?.Invoke(node, addedObject);
        }

        public static void IssueOnAddNodeKnob(NodeKnob knob)
        {
            OnAddNodeKnob?.Invoke(knob);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NodeAttribute : Attribute
    {
        public bool hide;
        public string contextText;

        public NodeAttribute(bool hideNode, string contextText)
        {
            hide = hideNode;
            this.contextText = contextText;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NodeCanvasTypeAttribute : Attribute
    {
        public string Name;

        public NodeCanvasTypeAttribute(string displayName)
        {
            Name = displayName;
        }
    }
}
