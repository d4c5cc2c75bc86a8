// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup, CanvasRenderer and ICanvasRaycastFilter (the engine is not
// available here): nothing is drawn, but a root screen-space canvas sizes and places its RectTransform like Unity.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        private const float PlaneDistance = 100f;

        public RenderMode renderMode;
        public Camera worldCamera;

        public static void ForceUpdateCanvases()
        {
            LayoutRebuilder.RebuildPending();
        }

        internal override void EngineAwake()
        {
            FitToScreen();
        }

        internal override void EngineUpdate()
        {
            FitToScreen();
        }

        // Overlay: one unit per screen pixel, centred on the screen. Camera: the camera's view at PlaneDistance in front of it.
        private void FitToScreen()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || renderMode == RenderMode.WorldSpace || (rt.parent != null && rt.parent.GetComponentInParent<Canvas>() != null))
            {
                return;
            }
            bool useCamera = renderMode == RenderMode.ScreenSpaceCamera && worldCamera != null;
            Rect pixels = useCamera ? worldCamera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
            float scale = useCamera && pixels.height > 0f ? 2f * worldCamera.orthographicSize / pixels.height : 1f;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(pixels.width, pixels.height);
            rt.localScale = new Vector3(scale, scale, scale);
            rt.position = useCamera
                ? worldCamera.transform.position + new Vector3(0f, 0f, PlaneDistance)
                : new Vector3(pixels.x + pixels.width / 2f, pixels.y + pixels.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class CanvasRenderer : Component
    {
        private float m_Alpha = 1f;
        private Material m_Material;

        public float GetAlpha()
        {
            return m_Alpha;
        }

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        // Nothing is drawn; the material is only kept.
        public void SetMaterial(Material material, Texture texture)
        {
            m_Material = material;
        }

        public Material GetMaterial()
        {
            return m_Material;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
