// Stand-in for the states, transitions and conditions of a Unity animator controller, built in code by the host (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }

    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;

        public AnimatorCondition(AnimatorConditionMode mode, string parameter, float threshold = 0f)
        {
            this.mode = mode;
            this.parameter = parameter;
            this.threshold = threshold;
        }

        internal bool Holds(double value)
        {
            switch (mode)
            {
                case AnimatorConditionMode.If: return value != 0;
                case AnimatorConditionMode.IfNot: return value == 0;
                case AnimatorConditionMode.Greater: return value > threshold;
                case AnimatorConditionMode.Less: return value < threshold;
                case AnimatorConditionMode.Equals: return value == threshold;
                default: return value != threshold;
            }
        }
    }

    public class AnimatorStateTransition
    {
        public AnimatorState destinationState;
        public bool hasExitTime;
        public float exitTime = 1f;
        public List<AnimatorCondition> conditions = new List<AnimatorCondition>();
    }

    public class AnimatorState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();

        public AnimatorStateTransition AddTransition(AnimatorState to, params AnimatorCondition[] conditions)
        {
            return AddTransition(to, false, 1f, conditions);
        }

        public AnimatorStateTransition AddTransition(AnimatorState to, bool hasExitTime, float exitTime, params AnimatorCondition[] conditions)
        {
            AnimatorStateTransition t = new AnimatorStateTransition { destinationState = to, hasExitTime = hasExitTime, exitTime = exitTime };
            t.conditions.AddRange(conditions);
            transitions.Add(t);
            return t;
        }
    }

    public class AnimatorControllerLayer
    {
        public string name;
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();
        public AnimatorState defaultState;

        /// <summary>
        /// UnityEditor's AddState leaves a new state's motion empty; here each state gets a new
        /// clip of its own, named after the state, with the given length and loop flag.
        /// </summary>
        public AnimatorState AddState(string name, float length = 1f, bool loop = false)
        {
            AnimatorState s = new AnimatorState { name = name, clip = new AnimationClip { name = name, length = length, isLooping = loop } };
            states.Add(s);
            defaultState = defaultState ?? s;
            return s;
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState to, params AnimatorCondition[] conditions)
        {
            AnimatorStateTransition t = new AnimatorStateTransition { destinationState = to };
            t.conditions.AddRange(conditions);
            anyStateTransitions.Add(t);
            return t;
        }
    }
}
