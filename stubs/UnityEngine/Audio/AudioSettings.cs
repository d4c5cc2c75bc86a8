// Stand-in for Unity's UnityEngine.AudioSettings: the audio clock runs with the unscaled frame time (the engine is not available here).
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static double dspTime
        {
            get { return Time.unscaledTime; }
        }
    }
}
