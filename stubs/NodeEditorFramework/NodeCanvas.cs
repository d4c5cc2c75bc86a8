// Stand-in for the Node Editor Framework's NodeCanvas and NodeEditorState (the framework is not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework
{
    public abstract class NodeCanvas : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();
        public NodeEditorState[] editorStates = new NodeEditorState[0];

        public virtual string canvasName
        {
            get { return "DEFAULT"; }
        }
    }

    [Serializable]
    public class NodeEditorState
    {
        public Vector2 lastMouseClickPos;
    }
}
