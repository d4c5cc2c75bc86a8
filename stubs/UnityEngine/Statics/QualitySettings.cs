// Stand-in for Unity's UnityEngine.QualitySettings (the engine is not available here).
namespace UnityEngine
{
    public static class QualitySettings
    {
        /// <summary>
        /// The start value is fixed here; Unity takes it from the active quality level.
        /// </summary>
        public static int vSyncCount { get; set; } = 1;
    }
}
