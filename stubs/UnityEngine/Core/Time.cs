// Stand-in for Unity's UnityEngine.Time: fixed frames of 1/60 s times timeScale (the engine is not available here).
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;

        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
            frameCount++;
        }
    }
}
