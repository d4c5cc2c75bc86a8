// Stand-in for the Node Editor Framework's NodeEditor (with its input controls' canvas context menu) and NodeEditorCallbacks (the framework is not available here; no editor window exists).
using System;
using System.Reflection;
using NodeEditorFramework.Utilities;
using UnityEngine;

namespace NodeEditorFramework
{
    public static class NodeEditor
    {
        public static NodeCanvas curNodeCanvas;
        public static event Action ClientRepaints;

        // The editor window's draw pass over a canvas: each node lays out its GUI (IMGUI draws nothing here).
        public static void DrawCanvas(NodeCanvas nodeCanvas, NodeEditorState editorState)
        {
            curNodeCanvas = nodeCanvas;
            foreach (Node node in nodeCanvas.nodes.ToArray())
            {
                node.DrawNode();
            }
        }

        // The canvas's context menu, as a right click on empty canvas shows it: each node kind that is not hidden, by its context text;
        // the pick creates that node at the click and adds it to the canvas.
        public static void ShowCanvasMenu(NodeCanvas nodeCanvas, NodeEditorState editorState, Vector2 canvasPos)
        {
            editorState.lastMouseClickPos = canvasPos;
            GenericMenu menu = new GenericMenu();
            foreach (Node kind in AssemblySearcher.GetImplementations<Node>())
            {
                NodeAttribute attribute = kind.GetType().GetCustomAttribute<NodeAttribute>();
                if (attribute != null && !attribute.hide)
                {
                    menu.AddItem(new GUIContent(attribute.contextText), false, picked => nodeCanvas.nodes.Add(((Node)picked).Create(canvasPos)), kind);
                }
            }
            menu.ShowRaw(canvasPos, 40f);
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
