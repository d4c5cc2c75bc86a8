// Stand-in for the Node Editor Framework's Node (the framework is not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework
{
    public abstract class Node : ScriptableObject
    {
        public Rect rect = new Rect();
        public List<NodeInput> Inputs = new List<NodeInput>();
        public List<NodeOutput> Outputs = new List<NodeOutput>();
        [NonSerialized]
        protected GUIStyle _nodeBoxStyle;

        public abstract string GetID { get; }

        public virtual bool AllowRecursion
        {
            get { return false; }
        }

        public abstract Node Create(Vector2 pos);

        protected abstract void NodeGUI();

        protected internal virtual void DrawNode()
        {
            NodeGUI();
        }

        public virtual ScriptableObject[] GetScriptableObjects()
        {
            return new ScriptableObject[0];
        }

        protected internal virtual void CopyScriptableObjects(Func<ScriptableObject, ScriptableObject> replaceSerializableObject)
        {
        }

        // A node is an input (a start of the sequence) when none of its inputs is connected.
        public bool IsInput()
        {
            return Inputs.TrueForAll(input => input == null || input.connection == null);
        }

        public NodeInput CreateInput(string inputName, string inputType)
        {
            return NodeInput.Create(this, inputName, inputType);
        }

        public NodeOutput CreateOutput(string outputName, string outputType)
        {
            return NodeOutput.Create(this, outputName, outputType);
        }

        // Lays out the knob of an input next to its label; there is no editor window here, so it has nowhere to go.
        protected void InputKnob(int inputIdx)
        {
        }
    }
}
