// Stand-in for Unity's UnityEngine.Object: identity, Unity null semantics, Destroy, Instantiate and Find (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        internal int m_InstanceId;
        internal bool m_Destroyed;
        private string m_Name;
        public HideFlags hideFlags;

        public Object()
        {
            Renumber();
        }

        internal void Renumber()
        {
            m_InstanceId = ++s_NextId;
        }

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.QueueDestroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so any object is destroyed at once; Unity refuses to
        /// destroy an asset unless it is true and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, null, null);
        }

        /// <summary>
        /// instantiateInWorldSpace is ignored, so this behaves exactly like the overload without
        /// it; in Unity it chooses whether the clone keeps its world position or takes the
        /// original's local values under the parent.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, null, null);
        }

        /// <summary>
        /// worldPositionStays is ignored, as in the non-generic overload above; Unity uses it to
        /// choose between world and local placement under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        internal Object CloneShallow()
        {
            return (Object)MemberwiseClone();
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }
}
