// Stand-in for the Node Editor Framework's NodeEditorGUIUtility (the framework is not available here; IMGUI draws nothing).
using UnityEngine;

namespace NodeEditorFramework.Utilities
{
    public static class NodeEditorGUIUtility
    {
        public const float _DeleteXButtonMaxWidth = 20f;
        public const float _NodeConnectionHeight = 20f;

        public static float GetLabelHeight()
        {
            return 18f;
        }

        public static float CalcLabelHeightForArray(Object[] objects)
        {
            return objects == null || objects.Length == 0 ? 0f : (objects.Length + 1) * GetLabelHeight();
        }

        public static void WriteObjectNames(Object[] objects)
        {
            if (objects != null)
            {
                foreach (Object obj in objects)
                {
                    GUILayout.Label(obj ? obj.name : "None");
                }
            }
        }

        public static GUIStyle GetCenteredTextStyle()
        {
            return new GUIStyle(GUI.skin.GetStyle("Label"));
        }

        public static GUIStyle GetCenteredBoldTextStyle()
        {
            return new GUIStyle(GUI.skin.GetStyle("BoldLabel"));
        }

        public static GUIStyle GetWordWrapStyle()
        {
            GUIStyle style = new GUIStyle(GUI.skin.GetStyle("Label"));
            style.wordWrap = true;
            return style;
        }

        public static Texture2D MakeTexWithBorder(int width, int height, Color fill, RectOffset border, Color borderColor)
        {
            Texture2D tex = new Texture2D(width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    bool inBorder = x < border.left || x >= width - border.right || y < border.bottom || y >= height - border.top;
                    tex.SetPixel(x, y, inBorder ? borderColor : fill);
                }
            }
            return tex;
        }

        // Marks the object changed for the editor's undo and save; there is no editor here.
        public static void MarkObjectDirty(Object obj, string undoName)
        {
        }
    }
}
