// Stand-in for Unity's UnityEngine.AudioListener: the global volume is kept, nothing is heard (the engine is not available here).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
