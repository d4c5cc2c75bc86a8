// Stand-in for Unity's UnityEngine.Shader, Material and Graphics (the engine is not available here): materials keep the values set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Default-Material";
        }

        public Shader shader { get; private set; }

        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }
    }

    public static class Graphics
    {
        // Would copy source into dest through the material's shader; there is no GPU here.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
