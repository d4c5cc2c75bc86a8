// Stand-in for Unity's UnityEngine.Component and Behaviour (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { m_GameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            m_GameObject.GetComponents(results);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInParent<T>(includeInactive);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            m_GameObject.SendMessage(methodName, value);
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            m_GameObject.SendMessageUpwards(methodName, value);
        }

        internal virtual void EngineAwake()
        {
        }

        internal virtual void EngineUpdate()
        {
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (m_GameObject != null && m_GameObject.activeInHierarchy && this is Behaviour b && b.enabled && m_Awoken)
            {
                Engine.Invoke(this, "OnDisable", null);
            }
            Engine.StopCoroutines(this);
            if (m_Awoken)
            {
                Engine.Invoke(this, "OnDestroy", null);
            }
            m_GameObject?.m_Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled)
                {
                    return;
                }
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy)
                {
                    Engine.Invoke(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_Awoken && gameObject.activeInHierarchy; }
        }
    }
}
