// Stand-in for Unity's UnityEngine.AudioSource: plays its clip on the audio clock (AudioSettings.dspTime) for clip.length / pitch, nothing is heard (the engine is not available here).
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Nothing here reads volume, mute or outputAudioMixerGroup, whereas in Unity they set how
        /// loud the source is and which mixer group it plays through.
        /// </summary>
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        private bool m_Playing;
        private bool m_Paused;
        private double m_Start;
        private float m_Offset;
        private double m_OneShotEnd;
        private AudioClip m_OneShotClip;

        // The clip heard now: the latest one-shot while it lasts, else the source's own clip (for the host's readout; Unity keeps no such member).
        public AudioClip heardClip
        {
            get { return AudioSettings.dspTime < m_OneShotEnd ? m_OneShotClip : clip; }
        }

        public bool isPlaying
        {
            get { return isActiveAndEnabled && (AudioSettings.dspTime < m_OneShotEnd || Position() >= 0f); }
        }

        public float time
        {
            get
            {
                float p = Position();
                return p < 0f ? (m_Paused ? m_Offset : 0f) : loop ? p % clip.length : p;
            }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayDelayed(float delay)
        {
            PlayScheduled(AudioSettings.dspTime + delay);
        }

        public void PlayScheduled(double time)
        {
            m_Playing = true;
            m_Paused = false;
            m_Offset = 0f;
            m_Start = time;
        }

        public void SetScheduledStartTime(double time)
        {
            m_Start = time;
        }

        public void PlayOneShot(AudioClip clip)
        {
            double end = AudioSettings.dspTime + clip.length / pitch;
            m_OneShotEnd = end > m_OneShotEnd ? end : m_OneShotEnd;
            m_OneShotClip = clip;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = 0;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                float p = Position();
                m_Offset = p < 0f ? 0f : p;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_Start = AudioSettings.dspTime;
            }
        }

        private float Position()
        {
            double now = AudioSettings.dspTime;
            if (!m_Playing || m_Paused || clip == null || clip.length <= 0f || now < m_Start)
            {
                return -1f;
            }
            float p = (float)((now - m_Start) * pitch) + m_Offset;
            return loop || p < clip.length ? p : -1f;
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
