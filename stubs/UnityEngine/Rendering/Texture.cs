// Stand-in for Unity's UnityEngine.Texture and RenderTexture (the engine is not available here): sizes only, render targets hold no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
