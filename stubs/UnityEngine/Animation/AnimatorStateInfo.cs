// Stand-in for Unity's UnityEngine.AnimatorStateInfo: a snapshot of a layer's current state (the engine is not available here).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly string m_FullPath;

        internal AnimatorStateInfo(AnimatorState state, string layerName, AnimationClip clip)
        {
            m_Name = state.name;
            m_FullPath = layerName + "." + state.name;
            length = clip != null && clip.length > 0f ? clip.length : 1f;
            loop = clip != null && clip.isLooping;
        }

        public float length { get; }
        public bool loop { get; }

        public bool IsName(string name)
        {
            return name == m_Name || name == m_FullPath;
        }
    }
}
