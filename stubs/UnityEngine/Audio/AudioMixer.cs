// Stand-in for Unity's UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot: exposed values, groups and the active snapshot are kept, nothing is heard (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

        public AudioMixerSnapshot activeSnapshot { get; internal set; }

        public AudioMixerGroup AddGroup(string name, AudioMixerGroup parent = null)
        {
            AudioMixerGroup group = new AudioMixerGroup { name = name, audioMixer = this, m_Path = parent == null ? name : parent.m_Path + "/" + name };
            m_Groups.Add(group);
            return group;
        }

        public AudioMixerSnapshot AddSnapshot(string name)
        {
            return new AudioMixerSnapshot { name = name, audioMixer = this };
        }

        /// <summary>
        /// Any name is stored and true is returned, whereas Unity returns false for a name that is
        /// not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return m_Groups.FindAll(g => g.m_Path.Contains(subPath)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        internal string m_Path;

        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>
        /// Switches the active snapshot at once and ignores timeToReach, whereas Unity blends
        /// toward the snapshot over that time.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            audioMixer.activeSnapshot = this;
        }
    }
}
