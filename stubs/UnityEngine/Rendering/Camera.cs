// Stand-in for Unity's UnityEngine.Camera (the engine is not available here): an orthographic camera that renders nothing but keeps its view maths and calls image effects.
using System.Reflection;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        private RenderTexture m_Frame;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float x = Mathf.Clamp01(rect.x);
                float y = Mathf.Clamp01(rect.y);
                float width = Mathf.Clamp01(rect.x + rect.width) - x;
                float height = Mathf.Clamp01(rect.y + rect.height) - y;
                return new Rect(x * Screen.width, y * Screen.height, width * Screen.width, height * Screen.height);
            }
        }

        public float aspect
        {
            get
            {
                Rect pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
        }

        // The camera looks down +z without rotation, so the view is an axis-aligned box around its position.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            float viewportX = pixels.width > 0f ? (position.x - pixels.x) / pixels.width : 0f;
            float viewportY = pixels.height > 0f ? (position.y - pixels.y) / pixels.height : 0f;
            Vector3 eye = transform.position;
            return new Vector3(
                eye.x + (viewportX * 2f - 1f) * orthographicSize * aspect,
                eye.y + (viewportY * 2f - 1f) * orthographicSize,
                eye.z + position.z);
        }

        // The frame is "rendered" after the scripts' Update: scripts on the camera get OnRenderImage as in Unity, drawing to the screen (null).
        internal override void EngineUpdate()
        {
            Rect pixels = pixelRect;
            int width = Mathf.Max(1, (int)pixels.width);
            int height = Mathf.Max(1, (int)pixels.height);
            if (m_Frame == null || m_Frame.width != width || m_Frame.height != height)
            {
                m_Frame = new RenderTexture(width, height, 24);
            }
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = script.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                if (method != null && script.enabled)
                {
                    method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, new object[] { m_Frame, null }, null);
                }
            }
        }
    }
}
