// Stand-in for Unity's coroutine and async types: YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitUntil, Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal float m_WakeTime;
        internal int m_Frame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }
    }

    /// <summary>
    /// Offers only isDone and allowSceneActivation, whereas Unity's AsyncOperation also has
    /// progress, priority and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;

        public bool allowSceneActivation = true;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal void Complete()
        {
            m_IsDone = true;
        }
    }
}
