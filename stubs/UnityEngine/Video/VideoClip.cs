// Stand-in for Unity's UnityEngine.Video.VideoClip: a named clip with a length in seconds (the engine is not available here).
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; }
    }
}
