// Stand-in for Unity's UnityEngine.Input: the host presses keys and buttons, the frame loop clears the per-frame states.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        /// <summary>
        /// mousePosition can be set here by the host, while in Unity it is read-only and follows
        /// the real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Down.Contains(KeyCode.Mouse0 + button);
        }

        public static void PressKey(KeyCode key)
        {
            if (s_Held.Add(key))
            {
                s_Down.Add(key);
            }
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
        }
    }
}
