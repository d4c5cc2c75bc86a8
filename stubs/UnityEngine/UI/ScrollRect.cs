// Stand-in for Unity's UnityEngine.UI.ScrollRect (the engine is not available here): keeps the scroll position
// (0..1 per axis, clamped as with Clamped movement) in step with its scrollbars; content is not moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Setting the position writes it to both scrollbars and fires onValueChanged only when the
    /// clamped value changes; unlike Unity's ScrollRect, there is no dragging, scroll-wheel or
    /// inertia handling.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                Vector2 clamped = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (horizontalScrollbar != null)
                {
                    horizontalScrollbar.value = clamped.x;
                }
                if (verticalScrollbar != null)
                {
                    verticalScrollbar.value = clamped.y;
                }
                if (clamped != m_NormalizedPosition)
                {
                    m_NormalizedPosition = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }
    }
}
