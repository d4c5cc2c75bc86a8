// Stand-in for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState, GUIContent) (the engine is not available here): styles keep their settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
    }

    public sealed class GUISkin
    {
        private readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUISkin()
        {
            Texture2D boxBackground = new Texture2D(1, 1);
            boxBackground.SetPixel(0, 0, new Color(0.25f, 0.25f, 0.25f, 0.8f));
            box = Add("box", new GUIStyle { normal = { background = boxBackground } });
            horizontalSlider = Add("horizontalSlider", new GUIStyle());
            Add("label", new GUIStyle());
            Add("boldLabel", new GUIStyle());
            Add("textArea", new GUIStyle());
        }

        public GUIStyle box { get; }

        public GUIStyle horizontalSlider { get; }

        // Names are matched ignoring case, as in Unity.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!m_Styles.TryGetValue(styleName, out style))
            {
                Debug.LogError("No GUI style " + styleName);
                style = new GUIStyle();
            }
            return style;
        }

        private GUIStyle Add(string styleName, GUIStyle style)
        {
            m_Styles[styleName] = style;
            return style;
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>
        /// Only the normal background and wordWrap are copied, the only settings this stub holds;
        /// Unity's copy constructor copies every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
            wordWrap = other.wordWrap;
        }

        public GUIStyleState normal { get; } = new GUIStyleState();

        public bool wordWrap { get; set; }
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }
}
