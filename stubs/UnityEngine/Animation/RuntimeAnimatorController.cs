// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: a controller model (parameters, layers of states) built in code by the host (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        private readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        private readonly List<AnimatorControllerLayer> m_Layers = new List<AnimatorControllerLayer>();

        internal virtual RuntimeAnimatorController Model
        {
            get { return this; }
        }

        public List<AnimatorControllerParameter> parameters
        {
            get { return Model.m_Parameters; }
        }

        public List<AnimatorControllerLayer> layers
        {
            get
            {
                // Merely reading layers adds a Base Layer when the list is empty; Unity's
                // RuntimeAnimatorController has no parameters or layers at all and exposes only
                // its clips.
                List<AnimatorControllerLayer> l = Model.m_Layers;
                if (l.Count == 0)
                {
                    l.Add(new AnimatorControllerLayer { name = "Base Layer" });
                }
                return l;
            }
        }

        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            AnimatorControllerParameter p = new AnimatorControllerParameter { name = name, type = type, defaultValue = defaultValue };
            parameters.Add(p);
            return p;
        }

        public AnimatorControllerLayer AddLayer(string name)
        {
            layers.Add(new AnimatorControllerLayer { name = name });
            return layers[layers.Count - 1];
        }

        public AnimatorState AddState(string name, float length = 1f, bool loop = false)
        {
            return layers[0].AddState(name, length, loop);
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState to, params AnimatorCondition[] conditions)
        {
            return layers[0].AddAnyStateTransition(to, conditions);
        }

        internal virtual AnimationClip Resolve(AnimationClip clip)
        {
            return clip;
        }
    }
}
