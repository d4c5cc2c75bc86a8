// Stand-in for Unity's UnityEngine.Resources (the engine is not available here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        // Every live GameObject (active or not) and its components; the core keeps no list of other objects.
        internal static IEnumerable<Object> AllObjects()
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                yield return go;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c)
                    {
                        yield return c;
                    }
                }
            }
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return AllObjects().OfType<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
