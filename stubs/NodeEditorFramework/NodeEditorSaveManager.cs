// Stand-in for the Node Editor Framework's NodeEditorSaveManager (the framework is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework.IO
{
    public static class NodeEditorSaveManager
    {
        // Deep copy of a canvas: the canvas, its nodes, their knobs and their scriptable objects are cloned, and every
        // reference between them is pointed at the clones.
        public static NodeCanvas CreateWorkingCopy(NodeCanvas nodeCanvas, bool editorStates)
        {
            Dictionary<ScriptableObject, ScriptableObject> clones = new Dictionary<ScriptableObject, ScriptableObject>(ReferenceEqualityComparer.Instance);
            NodeCanvas canvas = Clone(clones, nodeCanvas);
            if (!editorStates)
            {
                canvas.editorStates = new NodeEditorState[0];
            }
            foreach (Node node in canvas.nodes)
            {
                if (node == null)
                {
                    continue;
                }
                Clone(clones, node);
                foreach (ScriptableObject so in node.GetScriptableObjects())
                {
                    Clone(clones, so);
                }
                node.Inputs.ForEach(knob => Clone(clones, knob));
                node.Outputs.ForEach(knob => Clone(clones, knob));
            }
            System.Func<ScriptableObject, ScriptableObject> replace = so => so is not null && clones.TryGetValue(so, out ScriptableObject clone) ? clone : so;
            for (int i = 0; i < canvas.nodes.Count; i++)
            {
                Node node = canvas.nodes[i] = (Node)replace(canvas.nodes[i]);
                if (node != null)
                {
                    node.CopyScriptableObjects(replace);
                    ReplaceKnobs(node, node.Inputs, replace);
                    ReplaceKnobs(node, node.Outputs, replace);
                }
            }
            return canvas;
        }

        private static void ReplaceKnobs<T>(Node node, List<T> knobs, System.Func<ScriptableObject, ScriptableObject> replace) where T : NodeKnob
        {
            for (int k = 0; k < knobs.Count; k++)
            {
                T knob = knobs[k] = (T)replace(knobs[k]);
                if (knob != null)
                {
                    knob.body = node;
                    knob.CopyScriptableObjects(replace);
                }
            }
        }

        private static T Clone<T>(Dictionary<ScriptableObject, ScriptableObject> clones, T so) where T : ScriptableObject
        {
            if (so == null || clones.ContainsKey(so))
            {
                return so;
            }
            T clone = Object.Instantiate(so);
            clone.name = so.name;
            clones[so] = clone;
            return clone;
        }
    }
}
