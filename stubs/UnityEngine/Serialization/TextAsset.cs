// Stand-in for Unity's UnityEngine.TextAsset (the engine is not available here).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public byte[] bytes
        {
            get { return Encoding.UTF8.GetBytes(text); }
        }
    }
}
