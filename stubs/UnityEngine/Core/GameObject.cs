// Stand-in for Unity's UnityEngine.GameObject: hierarchy, activation, components, tags and Find (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal int m_SceneHandle;
        private bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        /// <summary>
        /// A plain field that takes any int, whereas Unity allows only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_SceneHandle = Engine.SceneForNewObject();
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.Register(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept, whereas Unity throws for a tag that is not defined in the
            // project's tags.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_Transform.parent;
                return m_ActiveSelf && !m_Destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public Scene scene
        {
            get { return new Scene(m_Transform.root.gameObject.m_SceneHandle); }
        }

        internal bool IsAsset
        {
            get { return scene.handle == Scene.AssetHandle; }
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        /// <summary>
        /// Only compares the strings, whereas Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component component = SerializedFields.Fill((Component)Activator.CreateInstance(type, true));
            if (component is Transform newTransform)
            {
                m_Transform.ReplaceWith(newTransform);
                m_Components.Remove(m_Transform);
                m_Transform = newTransform;
            }
            Attach(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault(c => (Component)(object)c);
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => c).OfType<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        // As in Unity, a method that returns an IEnumerator is started as a coroutine of its component.
        public void SendMessage(string methodName, object value = null)
        {
            // When no component has the method, nothing happens, whereas Unity's SendMessage logs
            // a no-receiver error by default.
            foreach (Component c in m_Components.ToArray())
            {
                if (Engine.Invoke(c, methodName, value) is System.Collections.IEnumerator routine && c is MonoBehaviour owner)
                {
                    Engine.StartCoroutine(owner, routine);
                }
            }
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                t.gameObject.SendMessage(methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy && go.m_Transform.parent == null)
                {
                    Transform found = go.name == name ? go.m_Transform : MatchPath(go.m_Transform, name);
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        private static Transform MatchPath(Transform root, string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                if (root.name == parts[0])
                {
                    Transform t = root.Find(parts[1]);
                    return t != null && t.gameObject.activeInHierarchy ? t : null;
                }
                return null;
            }
            foreach (Transform child in root.m_Children)
            {
                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Transform found = child.name == name ? child : MatchPath(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>
        /// An undefined tag gives an empty array here, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.m_Tag == tag).ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            if (was)
            {
                Engine.Deactivate(this);
            }
            m_ActiveSelf = false;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in m_Components.ToArray())
            {
                c.DestroyNow();
            }
            m_Transform.SetParent(null, false);
            base.DestroyNow();
            Engine.Unregister(this);
        }
    }
}
