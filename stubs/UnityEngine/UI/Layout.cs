// Stand-in for Unity's UnityEngine.UI auto layout: LayoutRebuilder, LayoutUtility, LayoutElement, VerticalLayoutGroup and
// the layout controller interfaces (the engine is not available here). Sizes come from the components' layout values;
// text is measured with a fixed glyph advance of half the font size and a line height of 1.2 times it (no font data here).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    // Unity's ILayoutElement, as far as LayoutUtility reads it (axis 0 is horizontal, 1 vertical; negative means unset).
    internal interface ILayoutSource
    {
        float MinSize(int axis);

        float PreferredSize(int axis);

        int Priority { get; }
    }

    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> s_Pending = new List<RectTransform>();
        private static bool s_Rebuilding;

        // Rebuilt once this frame, after the scripts' Update (Unity does it when the canvases are about to render).
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            Engine.FrameUpdate -= RebuildPending;
            Engine.FrameUpdate += RebuildPending;
            if (rect != null && !s_Rebuilding && !s_Pending.Contains(rect))
            {
                s_Pending.Add(rect);
            }
        }

        internal static void RebuildPending()
        {
            Engine.FrameUpdate -= RebuildPending;
            s_Rebuilding = true;
            try
            {
                foreach (RectTransform rect in s_Pending.ToArray())
                {
                    if (rect != null && rect.gameObject.activeInHierarchy)
                    {
                        List<ILayoutController> controllers = new List<ILayoutController>(rect.GetComponentsInChildren<ILayoutController>());
                        controllers.RemoveAll(c => c is Behaviour b && !b.isActiveAndEnabled);
                        controllers.ForEach(c => c.SetLayoutHorizontal());
                        controllers.ForEach(c => c.SetLayoutVertical());
                    }
                }
            }
            finally
            {
                s_Pending.Clear();
                s_Rebuilding = false;
            }
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return GetLayoutProperty(rect, s => s.MinSize(axis));
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return Mathf.Max(GetMinSize(rect, axis), GetLayoutProperty(rect, s => s.PreferredSize(axis)));
        }

        // The largest value among the enabled layout components of the highest priority that set one.
        private static float GetLayoutProperty(RectTransform rect, Func<ILayoutSource, float> property)
        {
            float value = 0f;
            int priority = int.MinValue;
            foreach (ILayoutSource source in rect.GetComponents<ILayoutSource>())
            {
                if ((source is Behaviour b && !b.isActiveAndEnabled) || source.Priority < priority)
                {
                    continue;
                }
                float v = property(source);
                if (v < 0f)
                {
                    continue;
                }
                if (source.Priority > priority || v > value)
                {
                    value = v;
                }
                priority = source.Priority;
            }
            return value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutSource
    {
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;

        float ILayoutSource.MinSize(int axis)
        {
            return axis == 0 ? minWidth : minHeight;
        }

        float ILayoutSource.PreferredSize(int axis)
        {
            return axis == 0 ? preferredWidth : preferredHeight;
        }

        int ILayoutSource.Priority
        {
            get { return 1; }
        }
    }

    // Lays out nothing itself; its size is that of its active children stacked with spacing inside the padding.
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour, ILayoutSource
    {
        public RectOffset padding = new RectOffset();
        public float spacing;

        float ILayoutSource.MinSize(int axis)
        {
            return Stack(axis, LayoutUtility.GetMinSize);
        }

        float ILayoutSource.PreferredSize(int axis)
        {
            return Stack(axis, LayoutUtility.GetPreferredSize);
        }

        int ILayoutSource.Priority
        {
            get { return 0; }
        }

        private float Stack(int axis, Func<RectTransform, int, float> size)
        {
            float total = 0f;
            int count = 0;
            foreach (Transform child in transform)
            {
                if (child is RectTransform rt && child.gameObject.activeInHierarchy)
                {
                    float s = size(rt, axis);
                    total = axis == 0 ? Mathf.Max(total, s) : total + s;
                    count++;
                }
            }
            if (axis == 0)
            {
                return total + padding.left + padding.right;
            }
            return total + padding.top + padding.bottom + spacing * Mathf.Max(0, count - 1);
        }
    }

    internal static class TextLayout
    {
        public const float Advance = 0.5f;
        public const float LineHeight = 1.2f;

        // Width without wrapping, height wrapped at the rect's width (as Unity's Text and TMP report preferred sizes).
        public static float Preferred(string visible, float fontSize, RectTransform rect, int axis)
        {
            return axis == 0 ? Measure(visible, fontSize, 0f).x : Measure(visible, fontSize, rect != null ? rect.rect.width : 0f).y;
        }

        // Greedy word wrap at wrapWidth (none when it is 0 or less): the widest line and the total height.
        public static Vector2 Measure(string visible, float fontSize, float wrapWidth)
        {
            float advance = Advance * fontSize;
            int maxChars = wrapWidth > 0f ? Mathf.Max(1, Mathf.FloorToInt(wrapWidth / advance)) : int.MaxValue;
            int lines = 0;
            int widest = 0;
            foreach (string paragraph in (visible ?? "").Split('\n'))
            {
                int line = 0;
                lines++;
                foreach (string word in paragraph.Split(' '))
                {
                    int needed = line == 0 ? word.Length : line + 1 + word.Length;
                    if (line > 0 && needed > maxChars)
                    {
                        lines++;
                        needed = word.Length;
                    }
                    line = needed;
                    widest = Mathf.Max(widest, line);
                }
            }
            return new Vector2(widest * advance, lines * LineHeight * fontSize);
        }
    }
}
