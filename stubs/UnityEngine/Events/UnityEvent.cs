// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): listeners added in code, invoked in order (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners are kept beside the event, so serialization does not copy them. The host wires in code what a scene
    // would wire as persistent calls: calls added while a scene is built or an asset is made count as persistent, so
    // RemoveAllListeners keeps them and Instantiate copies them, re-aimed at the clone (as in Unity); others are runtime calls.
    [Serializable]
    public abstract class UnityEventBase
    {
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Persistent = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        private List<Delegate> Calls
        {
            get { return s_Calls.GetOrCreateValue(this); }
        }

        private List<Delegate> Persistent
        {
            get { return s_Persistent.GetOrCreateValue(this); }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
                if (Engine.IsWiring)
                {
                    Persistent.Add(call);
                }
            }
        }

        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(c => c.Equals(call));
            Persistent.RemoveAll(c => c.Equals(call));
        }

        protected Delegate[] CurrentCalls()
        {
            return Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            Calls.RemoveAll(c => !Persistent.Contains(c));
        }

        public int GetPersistentEventCount()
        {
            return Calls.Count;
        }

        // Instantiate: the clone gets the persistent calls, those aimed at an object of the copied hierarchy aimed at its copy.
        internal void CopyPersistentCalls(UnityEventBase clone, Func<object, object> remap)
        {
            foreach (Delegate call in Persistent)
            {
                object target = call.Target != null ? remap(call.Target) : null;
                clone.AddCall(target != null && target != call.Target ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : call);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in CurrentCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in CurrentCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in CurrentCalls())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }
}
