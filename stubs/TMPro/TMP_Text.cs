// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_CharacterInfo, TMP_LinkInfo and
// TMP_TextUtilities (the package is not available here). The text's rich-text tags are parsed into characters and
// links; auto-size fits the text into the rect with the fixed glyph metrics of UnityEngine.UI.TextLayout. Without
// glyph geometry FindIntersectingLink cannot hit-test: the host names the link under the pointer in PointerLinkIndex.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, ILayoutSource
    {
        private static readonly HashSet<string> s_Tags = new HashSet<string>
        {
            "a", "align", "allcaps", "alpha", "b", "br", "color", "cspace", "font", "font-weight", "gradient", "i", "indent",
            "line-height", "line-indent", "link", "lowercase", "margin", "mark", "material", "mspace", "nobr", "noparse",
            "page", "pos", "rotate", "s", "size", "smallcaps", "space", "sprite", "strikethrough", "style", "sub", "sup",
            "u", "uppercase", "voffset", "width"
        };

        private string m_Text = "";
        private float m_FontSize = 36f;
        private bool m_AutoSizing;
        private TMP_TextInfo m_TextInfo;
        private bool m_Dirty = true;

        public float fontSizeMin = 18f;
        public float fontSizeMax = 72f;

        // Host stand-in: index into textInfo.linkInfo of the link under the pointer, or -1.
        public int PointerLinkIndex = -1;

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                m_Dirty = true;
            }
        }

        public float fontSize
        {
            get { return m_FontSize; }
            set
            {
                m_FontSize = value;
                m_Dirty = true;
            }
        }

        public bool enableAutoSizing
        {
            get { return m_AutoSizing; }
            set
            {
                m_AutoSizing = value;
                m_Dirty = true;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                // Here reading textInfo reparses changed text at once; in TMP it keeps the data of
                // the last mesh build until ForceMeshUpdate or the canvas rebuild runs, so code
                // that reads it right after setting text can see other values there.
                if (m_Dirty)
                {
                    ForceMeshUpdate();
                }
                return m_TextInfo;
            }
        }

        public void ForceMeshUpdate()
        {
            m_Dirty = false;
            m_TextInfo = Parse(m_Text);
            Rect area = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            if (m_AutoSizing)
            {
                // Largest size from fontSizeMax down that fits; a rect with no area cannot be fitted and keeps the maximum.
                string visible = m_TextInfo.VisibleText();
                float size = fontSizeMax;
                while (size > fontSizeMin && area.width > 0f && area.height > 0f && !Fits(visible, size, area))
                {
                    size = Mathf.Max(fontSizeMin, size - 0.5f);
                }
                m_FontSize = size;
            }
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            m_TextInfo = Parse(text);
            return m_TextInfo;
        }

        // The canvas rebuilds changed text once a frame.
        internal override void EngineUpdate()
        {
            if (m_Dirty)
            {
                ForceMeshUpdate();
            }
        }

        float ILayoutSource.MinSize(int axis)
        {
            return 0f;
        }

        float ILayoutSource.PreferredSize(int axis)
        {
            return TextLayout.Preferred(textInfo.VisibleText(), m_FontSize, rectTransform, axis);
        }

        int ILayoutSource.Priority
        {
            get { return 0; }
        }

        private static bool Fits(string visible, float size, Rect area)
        {
            Vector2 needed = TextLayout.Measure(visible, size, area.width);
            return needed.x <= area.width && needed.y <= area.height;
        }

        // Tags TMP knows are removed (<br> becomes a line feed, <noparse> keeps tags as text); others stay as text.
        private static TMP_TextInfo Parse(string source)
        {
            source = source ?? "";
            List<TMP_CharacterInfo> characters = new List<TMP_CharacterInfo>();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            bool noparse = false;
            int openLink = -1;
            for (int i = 0; i < source.Length; i++)
            {
                int close = source[i] == '<' ? source.IndexOf('>', i + 1) : -1;
                string tag = close > i ? source.Substring(i + 1, close - i - 1) : null;
                string name = tag == null ? null : new string(tag.TrimStart('/').TakeWhile(c => c != '=' && c != ' ').ToArray()).ToLowerInvariant();
                // A <sprite> tag is dropped like any other known tag and adds no character here,
                // while TMP counts each sprite as one character in textInfo, so character and link
                // indices after a sprite differ by one.
                bool known = tag != null && (noparse ? tag.ToLowerInvariant() == "/noparse" : s_Tags.Contains(name) || (tag.StartsWith("#") && !tag.Contains(' ')));
                if (!known)
                {
                    characters.Add(new TMP_CharacterInfo { character = source[i], index = i });
                    continue;
                }
                bool closing = tag.StartsWith("/");
                if (name == "noparse")
                {
                    noparse = !closing;
                }
                else if (name == "br")
                {
                    characters.Add(new TMP_CharacterInfo { character = '\n', index = i });
                }
                else if (name == "link" && !closing)
                {
                    string id = tag.Contains('=') ? tag.Substring(tag.IndexOf('=') + 1).Trim().Trim('"', '\'') : "";
                    links.Add(new TMP_LinkInfo(id, characters.Count));
                    openLink = links.Count - 1;
                }
                else if (name == "link" && openLink >= 0)
                {
                    links[openLink] = links[openLink].Closed(characters);
                    openLink = -1;
                }
                i = close;
            }
            if (openLink >= 0)
            {
                links[openLink] = links[openLink].Closed(characters);
            }
            return new TMP_TextInfo
            {
                characterCount = characters.Count,
                characterInfo = characters.ToArray(),
                linkCount = links.Count,
                linkInfo = links.ToArray()
            };
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo;

        internal string VisibleText()
        {
            return new string(characterInfo.Select(c => c.character).ToArray());
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private string m_Id;

        internal TMP_LinkInfo(string id, int firstCharacter)
        {
            linkTextfirstCharacterIndex = firstCharacter;
            linkTextLength = 0;
            m_Id = id;
        }

        internal TMP_LinkInfo Closed(List<TMP_CharacterInfo> characters)
        {
            TMP_LinkInfo closed = this;
            closed.linkTextLength = characters.Count - linkTextfirstCharacterIndex;
            return closed;
        }

        public string GetLinkID()
        {
            return m_Id;
        }
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            int index = text.PointerLinkIndex;
            return index >= 0 && index < text.textInfo.linkCount ? index : -1;
        }
    }
}
