// Stand-in for the Node Editor Framework's AssemblySearcher (the framework is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace NodeEditorFramework.Utilities
{
    public static class AssemblySearcher
    {
        // One new instance of every concrete class deriving from T in the loaded assemblies.
        public static List<T> GetImplementations<T>() where T : class
        {
            return FindTypes(typeof(T)).Select(Create).Cast<T>().ToList();
        }

        // One new instance of every concrete class implementing the interface T in the loaded assemblies.
        public static List<T> GetInterfaces<T>() where T : class
        {
            return FindTypes(typeof(T)).Select(Create).Cast<T>().ToList();
        }

        private static IEnumerable<Type> FindTypes(Type baseType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    bool constructible = typeof(ScriptableObject).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) != null;
                    if (baseType.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters && constructible)
                    {
                        yield return type;
                    }
                }
            }
        }

        private static object Create(Type type)
        {
            return typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type);
        }
    }
}
