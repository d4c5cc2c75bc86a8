// Stand-in for Unity's UnityEngine.AnimationClip: a named clip with a length and a loop flag (the engine is not available here).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public bool isLooping { get; set; }
    }
}
