// Stand-in for Unity's UnityEngine.AudioClip: a named clip whose length comes from its samples and frequency (the engine is not available here).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Frequency;

        public float length
        {
            get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }
}
