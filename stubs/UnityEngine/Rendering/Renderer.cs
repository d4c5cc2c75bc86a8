// Stand-in for Unity's UnityEngine.Renderer and SpriteRenderer (the engine is not available here): they draw nothing but keep their state.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        private Material m_Material;

        // Unity gives each renderer its own material instance on first access.
        public Material material
        {
            // Here the new instance has no shader, while Unity copies the shared material.
            get { return m_Material ?? (m_Material = new Material(null)); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }
}
