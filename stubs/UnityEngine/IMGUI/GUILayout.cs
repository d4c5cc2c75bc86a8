// Stand-in for Unity's UnityEngine.GUILayout and GUILayoutOption (the engine is not available here): nothing is drawn and no input reaches the controls, so a button is never pressed.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly float MaxWidth;

        internal GUILayoutOption(float maxWidth)
        {
            MaxWidth = maxWidth;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption(maxWidth);
        }
    }
}
