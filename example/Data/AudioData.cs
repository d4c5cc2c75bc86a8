// Static audio and video data of jobs I1-I4: clips, scene music entries (one with an intro, one with conditions), mixer groups, counters and the outcomes the music room runs.
using System.Linq;
using AdventureCore;
using UnityEngine;
using UnityEngine.Audio;

namespace AdventureHost
{
    public static class AudioData
    {
        /// <summary>
        /// Music clips. JoeyIntro and JoeyTheme pair up as intro and loop for the first scene;
        /// Party and Calm are the two music room choices.
        /// </summary>
        public static AudioClip JoeyIntro, JoeyTheme, PartyTheme, CalmTheme, RhythmMain, RhythmAlternate;
        public static AudioClip Wind, Crickets, Fountain, ClockTick, Chime, TalkBlip, RadioSong;
        public static AudioClip[] Bells;
        public static SceneMusic[] SceneMusic;

        /// <summary>
        /// Creates every clip, registers the music room counters and builds the two scene music
        /// entries that AddTo appends.
        /// </summary>
        public static void Build()
        {
            JoeyIntro = Clip("Joey Room Intro", 2f);
            JoeyTheme = Clip("Joey Room Theme", 30f);
            PartyTheme = Clip("Music Room Party", 20f);
            CalmTheme = Clip("Music Room Calm", 20f);
            RhythmMain = Clip("Rhythm Main", 8f);
            RhythmAlternate = Clip("Rhythm Alternate", 8f);
            Wind = Clip("Ambient Wind", 6f);
            Crickets = Clip("Ambient Crickets", 4f);
            Fountain = Clip("Ambient Fountain", 5f);
            ClockTick = Clip("Clock Tick", 1f);
            Chime = Clip("Chime", 2f);
            TalkBlip = Clip("Talk Blip", 0.25f);
            RadioSong = Clip("Radio Song", 10f);
            Bells = new[] { Clip("Bell 1", 1.5f), Clip("Bell 2", 1.5f), Clip("Bell 3", 1.5f) };
            // These three counters use GameData's default range. The four below get 0 to 99.
            foreach (string counter in new[] { "Music Room Party", "Music Room Movie", "TV On" })
            {
                GameData.Counter(counter);
            }
            foreach (string counter in new[] { "Movies Started", "Movies Finished", "Dance Movie Plays", "Chime Echoes" })
            {
                GameData.Counter(counter, 0, 99);
            }
            // The music room lists the Party entry, which needs "Music Room Party" above 0, before
            // the Calm entry, whose condition is empty.
            SceneMusic = new[]
            {
                new SceneMusic { SceneName = Scenes.FirstScene, Music = new[] { new Music { Conditions = Kit.Condition(), IntroClip = JoeyIntro, Clip = JoeyTheme } } },
                new SceneMusic { SceneName = Scenes.MusicRoom, Music = new[]
                {
                    new Music { Conditions = Kit.Condition(new CounterTest(GameData.Counter("Music Room Party"), ComparisonOp.GreaterThan, 0)), Clip = PartyTheme },
                    new Music { Conditions = Kit.Condition(), Clip = CalmTheme }
                } }
            };
        }

        // Global Module: the mixer groups named in sounds ("Talk" as conversations ask for it, "Chime" as a clip is named) and the scene music entries.
        public static void AddTo(AudioMixer mixer, AudioMixerGroup master, MusicManager music)
        {
            mixer.AddGroup("Talk", master);
            mixer.AddGroup("Chime", master);
            // Every AudioSource on the music manager is set to loop.
            foreach (AudioSource source in music.GetComponents<AudioSource>())
            {
                source.loop = true;
            }
            // Appends rather than replaces, so scene music that is already registered, such as
            // AnimatorData.AddMusic's entry, stays.
            Kit.Set(music, "_sceneMusic", Kit.Get<SceneMusic[]>(music, "_sceneMusic").Concat(SceneMusic).ToArray());
        }

        public static AudioClip Clip(string name, float seconds)
        {
            // Mono at 44100 Hz; the cast drops any fraction of a sample. For example, 0.25 s →
            // 11025 samples and 1.5 s → 66150.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }
}
