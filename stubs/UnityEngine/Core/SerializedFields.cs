// Stand-in for the part of Unity's serializer that gives a new component's or ScriptableObject's serialized fields
// their empty values: arrays and lists empty, [Serializable] class fields a new object; those objects and the
// elements of arrays and lists are filled the same way.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class SerializedFields
    {
        private const int DepthLimit = 10;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        // Also for a [Serializable] object the host makes with new, as a scene or asset file load would fill it.
        public static T Fill<T>(T target)
        {
            Fill(target, 0);
            return target;
        }

        private static void Fill(object target, int depth)
        {
            if (target == null || depth >= DepthLimit)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type type = f.FieldType;
                if (value == null)
                {
                    if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(type);
                    }
                    else if (IsPlain(type))
                    {
                        value = Create(type);
                    }
                    else
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                }
                if (value is IList items)
                {
                    foreach (object item in items)
                    {
                        if (item != null && IsPlain(item.GetType()))
                        {
                            Fill(item, depth + 1);
                        }
                    }
                }
                else if (IsPlain(type))
                {
                    Fill(value, depth + 1);
                }
            }
        }

        // Unity calls a parameterless constructor when there is one, otherwise builds the object without one.
        internal static object Create(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // The serialized fields of the game's own classes; the engine's classes set their own.
        private static FieldInfo[] Fields(Type type)
        {
            return s_Fields.GetOrAdd(type, t =>
            {
                List<FieldInfo> fields = new List<FieldInfo>();
                for (; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (Cloner.IsSerialized(f))
                        {
                            fields.Add(f);
                        }
                    }
                }
                return fields.ToArray();
            });
        }

        private static bool IsPlain(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.Assembly != typeof(object).Assembly
                && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type);
        }
    }
}
