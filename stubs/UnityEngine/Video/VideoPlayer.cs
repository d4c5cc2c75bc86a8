// Stand-in for Unity's UnityEngine.Video.VideoPlayer: prepares on the next frame, plays its clip for the clip's length of game time, then loops or stops (the engine is not available here).
namespace UnityEngine.Video
{
    /// <summary>
    /// Unlike Unity, reaching the clip's end raises no loopPointReached event, time first advances
    /// on the frame after play begins or resumes, and nothing is rendered to targetCamera.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public bool isLooping;
        public bool playOnAwake = true;
        public Camera targetCamera;
        private bool m_Preparing;
        private bool m_Playing;
        private bool m_Started;

        public event EventHandler prepareCompleted;

        public bool isPrepared { get; private set; }

        public bool isPlaying
        {
            get { return m_Playing && m_Started; }
        }

        public double time { get; private set; }

        public double length
        {
            get { return clip != null ? clip.length : 0.0; }
        }

        public void Prepare()
        {
            m_Preparing = !isPrepared && clip != null;
        }

        public void Play()
        {
            m_Playing = true;
            Prepare();
        }

        public void Pause()
        {
            m_Playing = false;
            m_Started = false;
        }

        public void Stop()
        {
            Pause();
            m_Preparing = false;
            isPrepared = false;
            time = 0.0;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                isPrepared = clip != null;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!m_Playing || !isPrepared)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                return;
            }
            time += Time.deltaTime;
            if (time < length)
            {
                return;
            }
            if (isLooping)
            {
                time -= length;
            }
            else
            {
                m_Playing = false;
                m_Started = false;
                time = 0.0;
            }
        }
    }
}
