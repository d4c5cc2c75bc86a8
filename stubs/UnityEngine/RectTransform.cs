// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility (the engine is not available here):
// anchors, pivot and size against the parent's rect; anchoredPosition is kept in the Transform's localPosition.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { KeepAnchored(() => m_AnchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { KeepAnchored(() => m_AnchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { KeepAnchored(() => m_Pivot = value); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                if (value == m_SizeDelta)
                {
                    return;
                }
                m_SizeDelta = value;
                // Only components on this same object are notified. In Unity, children whose rect
                // changes with it are notified too, and so is an anchor change that alters the
                // size.
                foreach (UIBehaviour behaviour in GetComponents<UIBehaviour>())
                {
                    behaviour.OnRectTransformDimensionsChange();
                }
            }
        }

        // The pivot's position relative to the anchor reference point (the anchors lerped by the pivot).
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect();
                float width = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * p.width;
                float height = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * p.height;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect();
            Vector2 delta = m_SizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - (m_AnchorMax.x - m_AnchorMin.x) * p.width;
            }
            else
            {
                delta.y = size - (m_AnchorMax.y - m_AnchorMin.y) * p.height;
            }
            sizeDelta = delta;
        }

        private Rect ParentRect()
        {
            return parent is RectTransform rt ? rt.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            return new Vector2(p.x + p.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                p.y + p.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
        }

        private void KeepAnchored(System.Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }
    }

    public static class RectTransformUtility
    {
        // A screen point on the rect's plane: through the camera, or the point itself for an overlay canvas (no camera).
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            }
            // Always true. The rect's plane is taken here as the rect's own z, with its rotation
            // ignored, while Unity intersects the ray with the rect's actual plane and returns
            // false when it misses.
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public enum DrivenTransformProperties
    {
        SizeDeltaX = 4096,
        SizeDeltaY = 8192
    }

    // Unity uses it to lock driven values in the editor; nothing to lock here.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
