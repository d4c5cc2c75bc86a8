// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines (the engine is not available here).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return Engine.StartCoroutine(this, Engine.Invoke(this, methodName, value) as IEnumerator);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(this, routine);
        }
    }
}
