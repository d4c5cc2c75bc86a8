// Stand-in for the AVPro Video asset's MediaPlayer (the asset is not available here): a video "plays" for Duration seconds of game time, shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None
    }

    public interface IMediaControl
    {
        bool IsPlaying();

        void SetLooping(bool looping);

        void SetVolume(float volume);
    }

    [Serializable]
    public class MediaPlayerEvent
    {
        public enum EventType
        {
            Started,
            FirstFrameReady,
            FinishedPlaying
        }

        private readonly List<Action<MediaPlayer, EventType, ErrorCode>> _listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> call)
        {
            _listeners.Add(call);
        }

        public void Invoke(MediaPlayer mp, EventType eventType, ErrorCode errorCode)
        {
            foreach (Action<MediaPlayer, EventType, ErrorCode> call in _listeners.ToArray())
            {
                call(mp, eventType, errorCode);
            }
        }
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl
    {
        public enum FileLocation
        {
            RelativeToStreamingAssetsFolder
        }

        public bool m_Loop;
        public float m_Volume = 1f;
        // Length of every video this player opens, in seconds of game time (there is no decoder to read it from the file).
        public float Duration = 1f;
        public MediaPlayerEvent Events = new MediaPlayerEvent();
        public string m_VideoPath;

        private bool _opened;
        private bool _playing;
        private bool _startAnnounced;
        private float _time;

        public IMediaControl Control
        {
            get { return this; }
        }

        public bool VideoOpened
        {
            get { return _opened; }
        }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("MediaPlayer: no path to open");
                return false;
            }
            m_VideoPath = path;
            _opened = true;
            _time = 0f;
            _startAnnounced = false;
            _playing = autoPlay;
            return true;
        }

        public void Play()
        {
            _playing = _opened;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Rewind(bool pause)
        {
            _time = 0f;
            _startAnnounced = false;
            if (pause)
            {
                _playing = false;
            }
        }

        public bool IsPlaying()
        {
            return _playing;
        }

        public void SetLooping(bool looping)
        {
            m_Loop = looping;
        }

        public void SetVolume(float volume)
        {
            // Only stores the value and no sound plays; AVPro applies the volume to the video's
            // audio output.
            m_Volume = volume;
        }

        private void Update()
        {
            if (!_playing)
            {
                return;
            }
            if (!_startAnnounced)
            {
                _startAnnounced = true;
                // Both events fire together on the first frame the player plays, before any time
                // has passed; in AVPro FirstFrameReady comes once the first video frame has been
                // decoded, which can be later than Started.
                Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
                Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            }
            _time += Time.deltaTime;
            if (_time < Duration)
            {
                return;
            }
            if (m_Loop)
            {
                _time = Duration > 0f ? _time % Duration : 0f;
                return;
            }
            _time = Duration;
            _playing = false;
            Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
        }
    }
}
