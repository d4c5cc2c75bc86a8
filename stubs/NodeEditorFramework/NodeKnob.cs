// Stand-in for the Node Editor Framework's NodeKnob, NodeInput and NodeOutput (the framework is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework
{
    public abstract class NodeKnob : ScriptableObject
    {
        public Node body;
        public string typeID;

        public abstract void Delete();

        internal abstract void CopyScriptableObjects(System.Func<ScriptableObject, ScriptableObject> replaceSerializableObject);

        protected static T Create<T>(Node body, string knobName, string typeID) where T : NodeKnob
        {
            T knob = CreateInstance<T>();
            knob.name = knobName;
            knob.body = body;
            knob.typeID = typeID;
            return knob;
        }
    }

    public class NodeInput : NodeKnob
    {
        public NodeOutput connection;

        public static NodeInput Create(Node body, string inputName, string inputType)
        {
            NodeInput input = Create<NodeInput>(body, inputName, inputType);
            body.Inputs.Add(input);
            return input;
        }

        public void ApplyConnection(NodeOutput output)
        {
            RemoveConnection();
            connection = output;
            output.connections.Add(this);
        }

        internal void RemoveConnection()
        {
            if (connection != null)
            {
                connection.connections.Remove(this);
            }
            connection = null;
        }

        public override void Delete()
        {
            RemoveConnection();
            body.Inputs.Remove(this);
            DestroyImmediate(this);
        }

        internal override void CopyScriptableObjects(System.Func<ScriptableObject, ScriptableObject> replaceSerializableObject)
        {
            connection = replaceSerializableObject(connection) as NodeOutput;
        }
    }

    public class NodeOutput : NodeKnob
    {
        public List<NodeInput> connections = new List<NodeInput>();

        public static NodeOutput Create(Node body, string outputName, string outputType)
        {
            NodeOutput output = Create<NodeOutput>(body, outputName, outputType);
            body.Outputs.Add(output);
            return output;
        }

        public void DisplayLayout()
        {
            GUILayout.Label(name);
        }

        public override void Delete()
        {
            while (connections.Count > 0)
            {
                connections[0].RemoveConnection();
            }
            body.Outputs.Remove(this);
            DestroyImmediate(this);
        }

        internal override void CopyScriptableObjects(System.Func<ScriptableObject, ScriptableObject> replaceSerializableObject)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                connections[i] = replaceSerializableObject(connections[i]) as NodeInput;
            }
        }
    }
}
