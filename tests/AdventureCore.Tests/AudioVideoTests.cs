// Jobs I1-I4 (music, sound effects, movies, video tutorials) played through the host's first scene and music room, with the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using AdventureHost;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Video;
using Xunit;

namespace AdventureCore.Tests
{
    public class AudioVideoTests : HostTest
    {
        /// <summary>
        /// These shortcuts re-read GameManager.instance on every access, so they follow whichever
        /// instance the current game holds. Mixer uses Kit.Get to read the sound manager's private
        /// mixer field.
        /// </summary>
        private static MusicManager Music => GameManager.instance.MusicManager;
        private static AudioSourceManager Sounds => GameManager.instance.AudioSourceManager;
        private static AudioMixer Mixer => Kit.Get<AudioMixer>(Sounds, "mixer");
        private static Options Options => GameManager.instance._saveManager.Options;

        // The music source the active snapshot lets through, as the player hears it (null in silence).
        private static AudioSource HeardSource()
        {
            // Finds the active snapshot's position in the music manager's private snapshot array
            // and returns the source at the same index, pairing snapshot i with ActiveSources[i].
            // An active snapshot outside the array gives -1 and so null.
            int index = System.Array.IndexOf(Kit.Get<AudioMixerSnapshot[]>(Music, "_mixerSnapshots"), Mixer.activeSnapshot);
            return index >= 0 ? Music.ActiveSources[index] : null;
        }

        private static AudioClip Heard()
        {
            // Returns the clip only while the heard source is actually playing, so a paused or
            // stopped source counts as silence.
            AudioSource source = HeardSource();
            return source != null && source.isPlaying ? source.clip : null;
        }

        private static AudioSource[] PlayingSounds(AudioClip clip = null)
        {
            // Searches only the effect sources under the sound manager. A null clip matches every
            // playing source.
            return Sounds.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying && (clip == null || s.clip == clip)).ToArray();
        }

        private static int Counter(string name)
        {
            return GameData.Counter(name).GetValue();
        }

        private static void EnterMusicRoom()
        {
            // Shared setup: new game, then through the music room door, asserting that the music
            // room is active.
            NewGame();
            Assert.True(Host.Click("Music Room Door"));
            Host.Wait(3f);
            Assert.Equal(Scenes.MusicRoom, SceneWrangler.instance.ActiveScene);
        }

        /// <summary>
        /// Checks the state after a movie: HUD fixtures active, cursor visible, hero able to move,
        /// follow camera enabled and the Stop Music counter back at 0. MasterVol must equal the
        /// options effects volume in decibels, 20·log10(v), so 0.5 gives about -6.02. Wind ambience
        /// must be playing again.
        /// </summary>
        private static void AssertGameRestored()
        {
            Assert.True(GameManager.instance.Hud.transform.Find("Fixtures").gameObject.activeSelf);
            Assert.True(Cursor.instance.visible);
            Assert.True(SceneManager.instance.CurrentHero.CanMove);
            Assert.True(FollowCamera.Instance.enabled);
            Assert.Equal(0, Counter("Stop Music"));
            Mixer.GetFloat("MasterVol", out float effects);
            Assert.Equal(Mathf.Log10(Options.EffectsVolume) * 20f, effects, 3);
            Assert.NotEmpty(PlayingSounds(AudioData.Wind));
        }

        [Fact]
        public void I1_SceneMusicPlaysIntroThenBodyAndTheClipWhoseConditionHolds()
        {
            // The game starts from the title screen. The intro plays first, and two seconds later
            // the body clip plays under a differently named snapshot. In the music room the calm
            // theme plays, and the party switch changes it at once to the party theme under
            // another snapshot.
            Host.Start();
            Host.Click("New Game");
            Host.Wait(0.5f);
            Host.Click("Decline");
            Host.Wait(1f);
            Assert.Equal(AudioData.JoeyIntro, Heard());
            string introSnapshot = Mixer.activeSnapshot.name;
            Host.Wait(2f);
            Assert.Equal(AudioData.JoeyTheme, Heard());
            Assert.NotEqual(introSnapshot, Mixer.activeSnapshot.name);

            Host.Click("Music Room Door");
            Host.Wait(3f);
            Assert.Equal(AudioData.CalmTheme, Heard());
            string calmSnapshot = Mixer.activeSnapshot.name;
            Host.Click("Party Switch");
            Assert.Equal(AudioData.PartyTheme, Heard());
            Assert.NotEqual(calmSnapshot, Mixer.activeSnapshot.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I1_StopMusicCounterSilencesKeepsTheNextSceneQuietAndRestartsItsMusicAtZero()
        {
            EnterMusicRoom();
            Host.Click("Stop Music Switch");
            // Setting the counter moves the mixer to the Silence snapshot and stops every music
            // source. The silence carries into the first scene after a change. Decrementing the
            // counter and stepping once brings that scene's intro back.
            Assert.Equal("Silence", Mixer.activeSnapshot.name);
            Assert.DoesNotContain(Music.GetComponents<AudioSource>(), s => s.isPlaying);

            GameManager.instance.ChangeScene(Scenes.FirstScene);
            Host.Wait(3f);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.Equal("Silence", Mixer.activeSnapshot.name);

            GameData.Counter("Stop Music").Decrement();
            Engine.Step();
            Assert.Equal(AudioData.JoeyIntro, Heard());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I1_MuteMusicCounterFadesTheMusicOutAndBackToTheOptionsVolume()
        {
            EnterMusicRoom();
            // At 0.25 s the first source's volume lies strictly inside the fade, between 0.01 and
            // the options volume minus 0.01. By 0.75 s every source is at 0, while the calm theme
            // still counts as heard because it keeps playing at zero volume. Unmuting brings every
            // source back to the options volume within 0.6 s.
            Host.Click("Mute Music Switch");
            Host.Wait(0.25f);
            Assert.InRange(Music.ActiveSources[0].volume, 0.01f, Options.MusicVolume - 0.01f);
            Host.Wait(0.5f);
            Assert.All(Music.GetComponents<AudioSource>(), s => Assert.Equal(0f, s.volume));
            Assert.Equal(AudioData.CalmTheme, Heard());

            Host.Click("Unmute Music Switch");
            Host.Wait(0.6f);
            Assert.All(Music.GetComponents<AudioSource>(), s => Assert.Equal(Options.MusicVolume, s.volume));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I1_ScheduledRhythmMusicWaitsOutAPauseThenSwapsToTheAlternateClip()
        {
            EnterMusicRoom();
            // The scheduled clip is asked for with 1 and paused after half a second. Nothing is
            // heard during the one-second pause, and UnpauseMusic must return between 0.95 and
            // 1.05. The calm theme is still heard 0.3 s after unpausing and the rhythm clip 0.6 s
            // after, so the scheduled start is pushed back by the pause.
            Music.StartScheduledMusic(AudioData.RhythmMain, AudioData.RhythmAlternate, 1f);
            Host.Wait(0.5f);
            Music.PauseMusic();
            Host.Wait(1f);
            Assert.Null(Heard());
            Assert.InRange(Music.UnpauseMusic(), 0.95, 1.05);
            Host.Wait(0.3f);
            Assert.Equal(AudioData.CalmTheme, Heard());
            Host.Wait(0.3f);
            Assert.Equal(AudioData.RhythmMain, Heard());

            // With a delay of 0 the swap is heard at once. A pause and unpause keeps the alternate
            // clip rather than going back to the main one.
            Music.SwapToAlternateClip(0f);
            Assert.Equal(AudioData.RhythmAlternate, Heard());
            Music.PauseMusic();
            Assert.Null(Heard());
            Music.UnpauseMusic();
            Assert.Equal(AudioData.RhythmAlternate, Heard());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I2_WorldSoundsAmbientLoopsAndSoundHelpersPlayInTheMusicRoom()
        {
            // A new game has exactly one wind source and one crickets source. After the room
            // change Assert.Same shows the same wind source carried over, the fountain starts and
            // the crickets stop.
            NewGame();
            AudioSource wind = PlayingSounds(AudioData.Wind).Single();
            Assert.Single(PlayingSounds(AudioData.Crickets));
            Host.Click("Music Room Door");
            Host.Wait(3f);
            Assert.Same(wind, PlayingSounds(AudioData.Wind).Single());
            Assert.Single(PlayingSounds(AudioData.Fountain));
            Assert.Empty(PlayingSounds(AudioData.Crickets));

            // The bell goes to the Default group, the talk blip to Talk and the chime to Chime.
            // The chime finishes within 2.1 s and raises Chime Echoes to 1. The clock's volume
            // equals the effects volume, and Sound On toggles AudioListener.volume between 0 and
            // 1.
            Host.Click("Bell Rope");
            Assert.Equal("Default", PlayingSounds().Single(s => AudioData.Bells.Contains(s.clip)).outputAudioMixerGroup.name);
            Host.Click("Talk Blip");
            Assert.Equal("Talk", PlayingSounds(AudioData.TalkBlip).Single().outputAudioMixerGroup.name);
            Host.Click("Wind Chime");
            Assert.Equal("Chime", PlayingSounds(AudioData.Chime).Single().outputAudioMixerGroup.name);
            Host.Wait(2.1f);
            Assert.Empty(PlayingSounds(AudioData.Chime));
            Assert.Equal(1, Counter("Chime Echoes"));

            Assert.Equal(Options.EffectsVolume, GameObject.Find("Clock").GetComponent<AudioSource>().volume);
            Host.Click("Sound On");
            Assert.Equal(0f, AudioListener.volume);
            Host.Click("Sound On");
            Assert.Equal(1f, AudioListener.volume);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I2_PoolAddsASourceWhenEmptyKeepingTheAskedGroupAndTakesBackFinishedOnes()
        {
            EnterMusicRoom();
            // The three calls add exactly one child, parented under the manager with the asked
            // Talk group. After 1.6 s three chimes play at once with no new child, so finished
            // sources are taken back into the pool.
            int pooled = Sounds.transform.childCount;
            Sounds.PlaySound(AudioData.Bells[0]);
            Sounds.PlaySound(AudioData.Bells[1]);
            AudioSourceObject added = Sounds.PlaySound("Talk", AudioData.TalkBlip, false);
            Assert.Equal(pooled + 1, Sounds.transform.childCount);
            Assert.Same(Sounds.transform, added.transform.parent);
            Assert.Equal("Talk", added.GetComponent<AudioSource>().outputAudioMixerGroup.name);

            Host.Wait(1.6f);
            Sounds.PlaySound(AudioData.Chime);
            Sounds.PlaySound(AudioData.Chime);
            Sounds.PlaySound(AudioData.Chime);
            Assert.Equal(pooled + 1, Sounds.transform.childCount);
            Assert.Equal(3, PlayingSounds(AudioData.Chime).Length);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I2_MixerGroupIsTheAskedOneElseTheOneNamedLikeTheClipElseDefault()
        {
            EnterMusicRoom();
            // An existing asked group is used (Talk). An unknown asked group falls back to the
            // group named like the clip (Chime). With neither, Default is used.
            Assert.Equal("Talk", Sounds.PlaySound("Talk", AudioData.Chime, false).GetComponent<AudioSource>().outputAudioMixerGroup.name);
            Assert.Equal("Chime", Sounds.PlaySound("Choir", AudioData.Chime, false).GetComponent<AudioSource>().outputAudioMixerGroup.name);
            Assert.Equal("Default", Sounds.PlaySound("Choir", AudioData.TalkBlip, false).GetComponent<AudioSource>().outputAudioMixerGroup.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I2_LoopedSoundPlaysOnceAndStopSoundStopsOneSource()
        {
            EnterMusicRoom();
            // Two Radio On clicks and 11 seconds leave a single looping radio source, and Radio
            // Off stops it. Of two world chimes, StopSound stops just one.
            Host.Click("Radio On");
            Host.Click("Radio On");
            Host.Wait(11f);
            Assert.True(PlayingSounds(AudioData.RadioSong).Single().loop);
            Host.Click("Radio Off");
            Assert.Empty(PlayingSounds(AudioData.RadioSong));

            GameManager.instance.PlayWorldSound(AudioData.Chime);
            GameManager.instance.PlayWorldSound(AudioData.Chime);
            Sounds.StopSound(AudioData.Chime);
            Assert.Single(PlayingSounds(AudioData.Chime));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I2_EffectsVolumeReachesTheMixerUnlessSoundEffectsAreMuted()
        {
            EnterMusicRoom();
            // An effects volume of 0.25 gives 20·log10(0.25), about -12.04 dB. MuteSFX makes
            // VolumeChange write -80. UnmuteSFX alone restores about -12.04 without another
            // VolumeChange call.
            Options.EffectsVolume = 0.25f;
            Sounds.VolumeChange();
            Mixer.GetFloat("MasterVol", out float volume);
            Assert.Equal(Mathf.Log10(0.25f) * 20f, volume, 3);
            Sounds.MuteSFX();
            Sounds.VolumeChange();
            Mixer.GetFloat("MasterVol", out float muted);
            Assert.Equal(-80f, muted);
            Sounds.UnmuteSFX();
            Mixer.GetFloat("MasterVol", out float unmuted);
            Assert.Equal(Mathf.Log10(0.25f) * 20f, unmuted, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I3_FullscreenCutsceneHidesAndPausesTheGameThenRestoresItAndRunsTheFinalOutcome()
        {
            EnterMusicRoom();
            // While the movie plays, the path is set, Movies Started is 1, and the HUD, cursor,
            // hero movement and follow camera are all off. Stop Music is 1 with Silence active,
            // effects are at -80 and no effect source plays. The room props and clock are gone.
            // After 3.2 s the game is restored, the props return, the calm theme is heard and
            // GameManager's private running-sequence list is empty.
            Host.Click("Cinema Ticket");

            MediaPlayer media = GameObject.Find("Scene Movie Media").GetComponent<MediaPlayer>();
            Assert.True(media.IsPlaying());
            Assert.Equal("Movies/Music Room Story.mp4", media.m_VideoPath);
            Assert.Equal(1, Counter("Movies Started"));
            Assert.False(GameManager.instance.Hud.transform.Find("Fixtures").gameObject.activeSelf);
            Assert.False(Cursor.instance.visible);
            Assert.False(SceneManager.instance.CurrentHero.CanMove);
            Assert.False(FollowCamera.Instance.enabled);
            Assert.Equal(1, Counter("Stop Music"));
            Assert.Equal("Silence", Mixer.activeSnapshot.name);
            Mixer.GetFloat("MasterVol", out float effects);
            Assert.Equal(-80f, effects);
            Assert.Empty(PlayingSounds());
            Assert.Null(GameObject.Find("Music Room Props"));
            Assert.Null(GameObject.Find("Clock"));

            Host.Wait(3.2f);
            Assert.False(media.IsPlaying());
            Assert.Equal(1, Counter("Movies Finished"));
            AssertGameRestored();
            Assert.NotNull(GameObject.Find("Music Room Props"));
            Assert.Equal(AudioData.CalmTheme, Heard());
            Assert.Empty(Kit.Get<List<OutcomeSequence>>(GameManager.instance, "_runningSequences"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I3_SceneChangeDuringAMovieStopsItRestoresTheGameAndRunsTheFinalOutcome()
        {
            EnterMusicRoom();
            // The movie is playing at 0.5 s and stopped by 1.8 s with Movies Finished at 1. After
            // the change to the first scene the counter is still 1, the game is restored and some
            // music is heard.
            Host.Click("Travel Ticket");
            Host.Wait(0.5f);
            MoviePlayer movie = SceneManager.instance.SceneMoviePlayer;
            Assert.True(movie.IsPlaying);
            Host.Wait(1.3f);
            Assert.False(movie.IsPlaying);
            Assert.Equal(1, Counter("Movies Finished"));
            Host.Wait(2f);

            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.Equal(1, Counter("Movies Finished"));
            AssertGameRestored();
            Assert.NotNull(Heard());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I3_InWorldMovieLoopsFromStreamingAssetsLeavingMusicAndHudAlone()
        {
            // The first scene's TV plays its looping movie at the effects volume and raises TV On.
            // The theme music and HUD fixtures are untouched, and leaving the scene sets TV On
            // back to 0.
            NewGame();
            MediaPlayer tv = GameObject.Find("TV Media").GetComponent<MediaPlayer>();
            Host.Wait(5f);
            Assert.True(tv.IsPlaying());
            Assert.True(tv.m_Loop);
            Assert.Equal("Movies/TV Loop.mp4", tv.m_VideoPath);
            Assert.Equal(Options.EffectsVolume, tv.m_Volume);
            Assert.Equal(1, Counter("TV On"));
            Assert.Equal(AudioData.JoeyTheme, Heard());
            Assert.True(GameManager.instance.Hud.transform.Find("Fixtures").gameObject.activeSelf);

            Host.Click("Music Room Door");
            Host.Wait(3f);
            Assert.Equal(0, Counter("TV On"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I3_MovieSwitcherPlaysThePickedMovieOnceAndResetsItsCounter()
        {
            EnterMusicRoom();
            // The picked movie plays. At 1 s Dance Movie Plays and Music Room Movie are both 1. At
            // 2.2 s it has stopped, Music Room Movie is reset to 0 and Plays is still 1, so the
            // movie ran once.
            Host.Click("Dance Poster");
            MediaPlayer dance = GameObject.Find("Dance Movie Media").GetComponent<MediaPlayer>();
            Assert.True(dance.IsPlaying());
            Host.Wait(1f);
            Assert.Equal(1, Counter("Dance Movie Plays"));
            Assert.Equal(1, Counter("Music Room Movie"));

            Host.Wait(1.2f);
            Assert.False(dance.IsPlaying());
            Assert.Equal(0, Counter("Music Room Movie"));
            Assert.Equal(1, Counter("Dance Movie Plays"));
            AssertGameRestored();
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I3_MovieThatStopsMusicButKeepsSfxUnmutedStillRestoresEffectsAndAmbience()
        {
            EnterMusicRoom();
            // Kit.Set clears the private _muteSFX flag on the dance movie's player. The wind still
            // stops while the movie plays, yet every check in AssertGameRestored must pass
            // afterwards.
            Kit.Set(GameObject.Find("Dance Movie").GetComponent<MoviePlayer>(), "_muteSFX", false);
            Host.Click("Dance Poster");
            Host.Wait(0.5f);
            Assert.Empty(PlayingSounds(AudioData.Wind));
            Host.Wait(1.7f);
            AssertGameRestored();
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I4_TutorialShowsPagesThatSwitchVideosOncePreparedAndClosesRestoringTheHud()
        {
            EnterMusicRoom();
            // While the tutorial is open, the click catcher is active and Escape opens no pause
            // menu. Page 2's video is not playing right after Next and starts 0.1 s later, while
            // page 1 stops and is removed. Close removes the clone, restores the HUD, and lets
            // Escape open the pause menu again.
            Host.Click("Tutorial Poster");
            Host.Wait(0.1f);
            Assert.True(GameManager.instance.Hud.IsClickCatcherActive());
            Assert.True(GameManager.instance.Hud.disablePauseMenu);
            VideoPlayer page1 = GameObject.Find("Tutorial Page 1").GetComponent<VideoPlayer>();
            Assert.True(page1.isPlaying);
            Host.Key(KeyCode.Escape);
            Assert.Null(GameObject.Find("Pause Menu"));

            Host.Click("Tutorial Next");
            VideoPlayer page2 = GameObject.Find("Tutorial Page 2").GetComponent<VideoPlayer>();
            Assert.False(page2.isPlaying);
            Host.Wait(0.1f);
            Assert.True(page2.isPlaying);
            Assert.False(page1.isPlaying);
            Assert.Null(GameObject.Find("Tutorial Page 1"));

            Host.Click("Tutorial Close");
            Assert.Null(GameObject.Find("Rhythm Tutorial(Clone)"));
            Assert.False(GameManager.instance.Hud.IsClickCatcherActive());
            Assert.False(GameManager.instance.Hud.disablePauseMenu);
            Host.Key(KeyCode.Escape);
            Assert.NotNull(GameObject.Find("Pause Menu"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I4_SpawningATutorialReplacesTheOneOpen()
        {
            EnterMusicRoom();
            // Clicking the poster again after moving to page 2 leaves the Tutorials parent with
            // exactly one child, back on page 1, with the click catcher still active.
            Host.Click("Tutorial Poster");
            Host.Click("Tutorial Next");
            Host.Click("Tutorial Poster");
            Host.Wait(0.1f);
            Transform tutorials = GameObject.Find("Tutorials").transform;
            Assert.Equal(1, tutorials.childCount);
            Assert.NotNull(GameObject.Find("Tutorial Page 1"));
            Assert.True(GameManager.instance.Hud.IsClickCatcherActive());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
