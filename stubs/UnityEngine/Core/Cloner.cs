// Stand-in for Unity's Instantiate: clones a GameObject hierarchy or an asset by copying serialized fields,
// with references into the original hierarchy pointing into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Type[] s_RuntimeTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };

        /// <summary>
        /// The rotation argument is ignored and CloneTree copies only the local position and scale
        /// of each transform, whereas Unity applies the given rotation or else keeps the
        /// original's.
        /// </summary>
        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("Instantiate was given null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                GameObject copy;
                Engine.BeginAssets();
                try
                {
                    copy = CloneTree(source, map);
                    foreach (KeyValuePair<object, object> pair in map.ToArray())
                    {
                        if (pair.Key is Component c && !(c is Transform))
                        {
                            CopyFields(c, pair.Value, map);
                        }
                    }
                }
                finally
                {
                    Engine.EndAssets();
                }
                copy.name = source.name + "(Clone)";
                copy.m_SceneHandle = Engine.SceneForNewObject();
                copy.transform.SetParent(parent, false);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                }
                else if (parent == null)
                {
                    copy.transform.localPosition = source.transform.position;
                }
                Engine.ActiveChanged(copy, false);
                return (Object)map[original];
            }
            Object clone = original is ScriptableObject ? (Object)Activator.CreateInstance(original.GetType(), true) : original.CloneShallow();
            clone.Renumber();
            map[original] = clone;
            CopyFields(original, clone, map);
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject)
            {
                Engine.Invoke(clone, "Awake", null);
                Engine.Invoke(clone, "OnEnable", null);
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            if (source.transform.GetType() != typeof(Transform))
            {
                copy.AddComponent(source.transform.GetType());
            }
            map[source.transform] = copy.transform;
            CopyFields(source.transform, copy.transform, map);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.tag = source.tag;
            copy.layer = source.layer;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(componentCopy);
                if (c is Behaviour b)
                {
                    ((Behaviour)componentCopy).enabled = b.enabled;
                }
                map[c] = componentCopy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && !s_RuntimeTypes.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType || IsSerialized(f))
                    {
                        f.SetValue(target, Copy(f.GetValue(source), map));
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(Copy(item, map));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType)
            {
                object copy = SerializedFields.Create(type);
                // Because the map is filled before the fields are copied, shared and cyclic
                // references to a serializable class stay shared in the clone; Unity serializes
                // such objects by value, so each reference gets its own copy there.
                map[value] = copy;
                CopyFields(value, copy, map);
                if (value is Events.UnityEventBase unityEvent)
                {
                    unityEvent.CopyPersistentCalls((Events.UnityEventBase)copy, target => map.TryGetValue(target, out object mapped) ? mapped : target);
                }
                return copy;
            }
            // Other reference types, such as dictionaries, end up shared between original and
            // clone here; Unity does not serialize them, so its clone keeps whatever value its own
            // field initializer gave.
            return value;
        }
    }
}
