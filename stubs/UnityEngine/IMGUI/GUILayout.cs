// Stand-in for Unity's UnityEngine.GUILayout and GUILayoutOption (the engine is not available here): nothing is drawn; a button is pressed only when the host clicks it (Click).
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

        private static string s_ClickedText;
        private static int s_ClickedSkip;

        // Host stand-in: a click on the button with this label (the index-th one of that label) in the next layout pass.
        public static void Click(string text, int index = 0)
        {
            s_ClickedText = text;
            s_ClickedSkip = index;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            if (text != s_ClickedText || s_ClickedSkip-- > 0)
            {
                return false;
            }
            s_ClickedText = null;
            return true;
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
