// Stand-in for Unity's UnityEngine.Debug (the engine is not available here): logs go to stdout.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            // A null message prints an empty line here; Unity logs "Null".
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        // Pauses the editor in Unity; there is no editor here.
        public static void Break()
        {
        }
    }
}
