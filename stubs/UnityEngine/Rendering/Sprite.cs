// Stand-in for Unity's UnityEngine.Sprite (the engine is not available here): a rectangle of a texture with a pivot and a scale.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        // pivot is relative to rect (0..1), as in Unity; the sprite reports it in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                name = "",
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }
}
