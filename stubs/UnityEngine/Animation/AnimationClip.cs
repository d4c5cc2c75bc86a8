// Stand-in for Unity's UnityEngine.AnimationClip: a named clip with a length, a loop flag and its animation events (the engine is not available here).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }
}
