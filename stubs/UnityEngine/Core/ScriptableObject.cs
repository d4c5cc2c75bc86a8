// Stand-in for Unity's UnityEngine.ScriptableObject (the engine is not available here).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = SerializedFields.Fill((ScriptableObject)Activator.CreateInstance(type, true));
            so.name = "";
            Engine.Invoke(so, "Awake", null);
            Engine.Invoke(so, "OnEnable", null);
            return so;
        }
    }
}
