// Stand-in for Unity's UnityEngine.Animator: parameters, a state machine run from the controller model each frame, StateMachineBehaviour callbacks, the clips' animation events (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private class LayerState
        {
            public AnimatorState state;
            public AnimatorState pending;
            public float pendingTime;
            public float time;
            public bool fresh;
            public bool entered;
        }

        public float speed = 1f;
        private RuntimeAnimatorController m_Controller;
        private AnimatorControllerParameter[] m_Params = new AnimatorControllerParameter[0];
        private double[] m_Values = new double[0];
        private LayerState[] m_Layers = new LayerState[0];
        private Dictionary<AnimatorState, StateMachineBehaviour[]> m_Behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
        private int m_BoundId;
        private bool m_Reset;
        private int m_Generation;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Bind();
            }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                EnsureBound();
                return (AnimatorControllerParameter[])m_Params.Clone();
            }
        }

        public int parameterCount
        {
            get { return parameters.Length; }
        }

        public bool GetBool(string name)
        {
            int i = Find(name, AnimatorControllerParameterType.Bool);
            return i >= 0 && m_Values[i] != 0;
        }

        public int GetInteger(string name)
        {
            int i = Find(name, AnimatorControllerParameterType.Int);
            return i >= 0 ? (int)m_Values[i] : 0;
        }

        public float GetFloat(string name)
        {
            int i = Find(name, AnimatorControllerParameterType.Float);
            return i >= 0 ? (float)m_Values[i] : 0f;
        }

        public void SetBool(string name, bool value)
        {
            Set(name, AnimatorControllerParameterType.Bool, value ? 1 : 0);
        }

        public void SetInteger(string name, int value)
        {
            Set(name, AnimatorControllerParameterType.Int, value);
        }

        public void SetFloat(string name, float value)
        {
            Set(name, AnimatorControllerParameterType.Float, value);
        }

        public void SetTrigger(string name)
        {
            Set(name, AnimatorControllerParameterType.Trigger, 1);
        }

        public void ResetTrigger(string name)
        {
            Set(name, AnimatorControllerParameterType.Trigger, 0);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            EnsureBound();
            for (int i = 0; i < m_Layers.Length; i++)
            {
                AnimatorState s = (layer < 0 || layer == i) ? FindState(i, stateName) : null;
                if (s != null)
                {
                    bool restart = s != m_Layers[i].state || !float.IsNegativeInfinity(normalizedTime);
                    if (restart)
                    {
                        m_Layers[i].pending = s;
                        m_Layers[i].pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
                    }
                    return;
                }
            }
            Debug.LogWarning("Animator " + name + ": no state " + stateName + " to play.");
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureBound();
            // A layer index out of range gives a default info with no message here; Unity logs an
            // invalid layer index error for it.
            if (layerIndex < 0 || layerIndex >= m_Layers.Length || m_Layers[layerIndex].state == null)
            {
                return default(AnimatorStateInfo);
            }
            return Info(layerIndex, m_Layers[layerIndex].state);
        }

        internal override void EngineAwake()
        {
            EnsureBound();
        }

        private void OnDisable()
        {
            m_Reset = true;
        }

        internal override void EngineUpdate()
        {
            EnsureBound();
            int generation = m_Generation;
            for (int i = 0; i < m_Layers.Length && generation == m_Generation; i++)
            {
                Step(i, generation);
            }
        }

        private void Step(int layer, int generation)
        {
            LayerState rt = m_Layers[layer];
            if (rt.pending != null)
            {
                AnimatorState next = rt.pending;
                rt.pending = null;
                if (rt.entered)
                {
                    Raise(layer, rt.state, 2);
                }
                if (generation == m_Generation)
                {
                    Enter(layer, next, rt.pendingTime);
                }
                return;
            }
            if (!rt.entered)
            {
                return;
            }
            float prev = rt.fresh ? rt.time - 1e-4f : rt.time;
            rt.fresh = false;
            AnimatorStateInfo info = Info(layer, rt.state);
            rt.time += Time.deltaTime * speed * rt.state.speed / info.length;
            RunEvents(info, rt.state, prev, rt.time);
            if (generation != m_Generation)
            {
                return;
            }
            Raise(layer, rt.state, 1);
            if (generation != m_Generation || rt.pending != null)
            {
                return;
            }
            AnimatorStateTransition t = FindTransition(layer, prev, rt.time);
            if (t == null)
            {
                return;
            }
            foreach (AnimatorCondition c in t.conditions)
            {
                int i = Array.FindIndex(m_Params, p => p.name == c.parameter);
                if (m_Params[i].type == AnimatorControllerParameterType.Trigger)
                {
                    m_Values[i] = 0;
                }
            }
            // The state switches at once, with no blend time; in Unity the old state keeps
            // updating for the transition's duration and its OnStateExit comes only when the
            // transition ends, while here it comes in the same frame as the new state's
            // OnStateEnter.
            AnimatorState old = rt.state;
            Enter(layer, t.destinationState, 0f);
            if (generation == m_Generation)
            {
                Raise(layer, old, 2);
            }
        }

        private void Enter(int layer, AnimatorState state, float time)
        {
            m_Layers[layer].state = state;
            m_Layers[layer].time = time;
            m_Layers[layer].fresh = true;
            m_Layers[layer].entered = true;
            Raise(layer, state, 0);
        }

        private void Raise(int layer, AnimatorState state, int kind)
        {
            if (state == null || !m_Behaviours.TryGetValue(state, out StateMachineBehaviour[] list))
            {
                return;
            }
            AnimatorStateInfo info = Info(layer, state);
            int generation = m_Generation;
            foreach (StateMachineBehaviour b in list)
            {
                if (generation != m_Generation)
                {
                    return;
                }
                if (kind == 0)
                {
                    b.OnStateEnter(this, info, layer);
                }
                else if (kind == 1)
                {
                    b.OnStateUpdate(this, info, layer);
                }
                else
                {
                    b.OnStateExit(this, info, layer);
                }
            }
        }

        // The clip's events whose time the state's time passed this frame: prev < event <= now, once a loop in a looping clip.
        private void RunEvents(AnimatorStateInfo info, AnimatorState state, float prev, float now)
        {
            AnimationClip clip = m_Controller.Resolve(state.clip);
            int generation = m_Generation;
            foreach (AnimationEvent e in clip != null ? clip.events : Array.Empty<AnimationEvent>())
            {
                float at = e.time / info.length;
                if (generation == m_Generation && now >= at && Math.Floor(now - at) > Math.Floor(prev - at) && (info.loop || prev < at))
                {
                    Fire(e);
                }
            }
        }

        // As in Unity: the named method of every MonoBehaviour on this GameObject, given the argument of its parameter's type.
        private void Fire(AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour receiver in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = Engine.FindMethod(receiver.GetType(), e.functionName, true);
                if (method != null)
                {
                    received = true;
                    Type type = method.GetParameters().Select(p => p.ParameterType).FirstOrDefault();
                    // A method whose parameter is an AnimationEvent or an Object gets the string
                    // argument here; Unity passes the event itself or its objectReferenceParameter
                    // to such methods.
                    Engine.Invoke(receiver, e.functionName, type == typeof(float) ? e.floatParameter : type == typeof(int) ? e.intParameter : (object)e.stringParameter);
                }
            }
            if (!received)
            {
                Debug.LogError("Animator " + name + ": nothing on it takes the event " + e.functionName);
            }
        }

        private AnimatorStateTransition FindTransition(int layer, float prev, float now)
        {
            AnimatorControllerLayer model = m_Controller.layers[layer];
            AnimatorState current = m_Layers[layer].state;
            foreach (AnimatorStateTransition t in model.anyStateTransitions)
            {
                if (t.destinationState != current && Passes(t, prev, now))
                {
                    return t;
                }
            }
            foreach (AnimatorStateTransition t in current.transitions)
            {
                if (Passes(t, prev, now))
                {
                    return t;
                }
            }
            return null;
        }

        private bool Passes(AnimatorStateTransition t, float prev, float now)
        {
            if (t.destinationState == null || (!t.hasExitTime && t.conditions.Count == 0))
            {
                return false;
            }
            if (t.hasExitTime)
            {
                float e = t.exitTime;
                if (now < e || (e < 1f && Math.Floor(now - e) <= Math.Floor(prev - e)))
                {
                    return false;
                }
            }
            foreach (AnimatorCondition c in t.conditions)
            {
                int i = Array.FindIndex(m_Params, p => p.name == c.parameter);
                if (i < 0 || !c.Holds(m_Values[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private AnimatorStateInfo Info(int layer, AnimatorState state)
        {
            return new AnimatorStateInfo(state, m_Controller.layers[layer].name, m_Controller.Resolve(state.clip));
        }

        private AnimatorState FindState(int layer, string name)
        {
            string layerName = m_Controller.layers[layer].name;
            return m_Controller.layers[layer].states.Find(s => s.name == name || layerName + "." + s.name == name);
        }

        private void EnsureBound()
        {
            if (m_BoundId != GetInstanceID())
            {
                Bind();
            }
            else if (m_Reset)
            {
                Reset();
            }
        }

        private void Bind()
        {
            m_BoundId = GetInstanceID();
            m_Behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
            if (m_Controller != null)
            {
                foreach (AnimatorControllerLayer layer in m_Controller.layers)
                {
                    foreach (AnimatorState s in layer.states)
                    {
                        m_Behaviours[s] = s.behaviours.ConvertAll(b => Instantiate(b)).ToArray();
                    }
                }
            }
            Reset();
        }

        private void Reset()
        {
            m_Reset = false;
            m_Generation++;
            m_Params = m_Controller == null ? new AnimatorControllerParameter[0] : m_Controller.parameters.ToArray();
            m_Values = Array.ConvertAll(m_Params, p => p.defaultValue);
            m_Layers = new LayerState[m_Controller == null ? 0 : m_Controller.layers.Count];
            for (int i = 0; i < m_Layers.Length; i++)
            {
                AnimatorState start = m_Controller.layers[i].defaultState;
                m_Layers[i] = new LayerState { state = start, pending = start };
            }
        }

        private int Find(string name, AnimatorControllerParameterType type)
        {
            EnsureBound();
            int i = Array.FindIndex(m_Params, p => p.name == name);
            // With no controller an unknown parameter is created with the requested type, so later
            // gets return the stored value; Unity keeps no values without a controller and warns
            // that no AnimatorController is playing.
            if (i < 0 && m_Controller == null)
            {
                i = m_Params.Length;
                Array.Resize(ref m_Params, i + 1);
                Array.Resize(ref m_Values, i + 1);
                m_Params[i] = new AnimatorControllerParameter { name = name, type = type };
            }
            else if (i < 0)
            {
                Debug.LogWarning("Animator: no parameter " + name);
            }
            return i;
        }

        private void Set(string name, AnimatorControllerParameterType type, double value)
        {
            int i = Find(name, type);
            if (i >= 0)
            {
                m_Values[i] = value;
            }
        }
    }
}
