// Stand-in for Unity's UnityEngine.AnimationEvent: a call at a time (seconds) in a clip, a function name and its float, int or string argument (the engine is not available here).
namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public float floatParameter;
        public int intParameter;
        public string stringParameter;
    }
}
