// Jobs I1-I4: the music room scene (music switches, rhythm music, sound effects, movies, a video tutorial), the first scene's ambience, TV and door, and a sound overlay that `screen` shows.
using System.Linq;
using System.Text;
using AdventureCore;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registered in Register and used as the target of the first scene's music room door.
        /// </summary>
        public const string MusicRoom = "150 Joey Music Room";

        // Called by BuildFirstScene: its ambient loops, an in-world TV movie looping from StreamingAssets, the door to the music room.
        static void AddAudioToFirstScene(GameObject environment)
        {
            // Filtering by scene picks the first scene's SceneManager among all loaded ones. First
            // throws InvalidOperationException if that scene has none.
            AdventureCore.SceneManager sceneManager = Object.FindObjectsOfType<AdventureCore.SceneManager>().First(s => s.gameObject.scene == environment.scene);
            Kit.Set(sceneManager, "ambientSounds", new[] { AudioData.Wind, AudioData.Crickets });
            Kit.Button("Music Room Door", environment.transform, "Music Room", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("To The Music Room", false, Kit.OutcomeNode("Go", 0f, null,
                ChangeSceneAction(MusicRoom))) }.RunSequence);
            // Starting the movie sets "TV On" to 1 and finishing it sets it to 0, so the overlay's
            // "TV On" entry shows whether the TV has started and not yet finished.
            MoviePlayer tv = BuildMoviePlayer("TV", 2f, "Movies/TV Loop.mp4", OutcomeData.CounterOutcome(GameData.Counter("TV On"), CounterChangeType.Equals, 1), OutcomeData.CounterOutcome(GameData.Counter("TV On"), CounterChangeType.Equals, 0));
            // Sets the TV to play in the world, start on its own and loop, without stopping the
            // music or muting effects.
            Kit.Set(tv, "_inWorld", true, "_autoPlay", true, "_loop", true, "_stopMusic", false, "_muteSFX", false, "_dontDisableEnvironment", true);
            // Finds the " Media" child that BuildMoviePlayer adds under the TV, and gives it an
            // AudioSource and AudioAutoVolume.
            MediaPlayer screen = tv.GetComponentInChildren<MediaPlayer>();
            screen.gameObject.AddComponent<AudioSource>();
            screen.gameObject.AddComponent<AudioAutoVolume>();
            // The first scene gets the same counter list as the music room.
            BuildSoundOverlay(MusicRoomCounters);
        }

        static void BuildMusicRoom()
        {
            GameObject environment = Kit.Go("Environment");
            // The environment object is tagged "Environment".
            environment.tag = "Environment";
            GameObject spawn = Kit.Point("Spawn From Joey Start", environment.transform, 1f, -2f);
            CameraExtents extents = SceneExtents(environment.transform);

            // No clip path is given. Its start and finish each increment a counter, and it becomes
            // the scene's SceneMoviePlayer.
            MoviePlayer sceneMovie = BuildMoviePlayer("Scene Movie", 3f, null, OutcomeData.CounterOutcome(GameData.Counter("Movies Started"), CounterChangeType.Increment, 0),
                OutcomeData.CounterOutcome(GameData.Counter("Movies Finished"), CounterChangeType.Increment, 0));
            // The dance movie has no outcomes. Its OnMoviePlay event increments "Dance Movie
            // Plays" each time it plays.
            MoviePlayer danceMovie = BuildMoviePlayer("Dance Movie", 2f, "Movies/Dance.mp4", null, null);
            OnMoviePlay onPlay = Kit.Add<OnMoviePlay>(danceMovie.gameObject);
            Kit.Get<UnityEvent>(onPlay, "OnPlayEvent").AddListener(GameData.Counter("Dance Movie Plays").Increment);
            // The switcher reads "Music Room Movie". Index 1 of its array holds danceMovie, and
            // the Dance Poster sets that counter to 1; index 0 is null.
            Kit.Add<MovieSwitcher>(Kit.Go("Movie Switcher"), "_counter", GameData.Counter("Music Room Movie"), "_movies", new MoviePlayer[] { null, danceMovie });
            GameObject movieCanvas = Kit.Ui("Movie Canvas", null);
            movieCanvas.AddComponent<Canvas>();
            GameObject movieScreen = Kit.Ui("Movie Screen", movieCanvas.transform);
            // The movie screen is tagged "AVProFullscreen" and shows through DisplayUGUI.
            movieScreen.tag = "AVProFullscreen";
            movieScreen.AddComponent<DisplayUGUI>();

            GameObject sfx = Kit.Go("SFX");
            GameObject clock = Kit.Go("Clock", sfx.transform);
            // Tagged "SFX" and looping, so the overlay's scene sfx line lists the ticking clock
            // while it plays.
            clock.tag = "SFX";
            Kit.Add<AudioSource>(clock, "clip", AudioData.ClockTick, "loop", true);
            clock.AddComponent<AudioAutoVolume>();

            Transform props = Kit.Go("Music Room Props", environment.transform).transform;
            // Party and Calm set 1 and 0, Mute and Unmute likewise. Stop Music counts up and Start
            // counts down instead, so two Stop presses need two Start presses to bring the value
            // back, unless the counter clamps.
            Switch(props, "Party Switch", "Music Room Party", CounterChangeType.Equals, 1);
            Switch(props, "Calm Switch", "Music Room Party", CounterChangeType.Equals, 0);
            Switch(props, "Stop Music Switch", "Stop Music", CounterChangeType.Increment, 0);
            Switch(props, "Start Music Switch", "Stop Music", CounterChangeType.Decrement, 0);
            Switch(props, "Mute Music Switch", "Mute Music", CounterChangeType.Equals, 1);
            Switch(props, "Unmute Music Switch", "Mute Music", CounterChangeType.Equals, 0);
            Switch(props, "Dance Poster", "Music Room Movie", CounterChangeType.Equals, 1);
            // The rhythm buttons call MusicManager directly rather than through an outcome
            // sequence. Start schedules the main and alternate clips with 1 passed; Miss swaps to
            // the alternate clip with 0.
            Kit.Button("Rhythm Start", props, "Rhythm", () => GameManager.instance.MusicManager.StartScheduledMusic(AudioData.RhythmMain, AudioData.RhythmAlternate, 1f));
            Kit.Button("Rhythm Miss", props, "Miss", () => GameManager.instance.MusicManager.SwapToAlternateClip(0f));
            Kit.Button("Rhythm Pause", props, "Pause", () => GameManager.instance.MusicManager.PauseMusic());
            Kit.Button("Rhythm Resume", props, "Resume", () => GameManager.instance.MusicManager.UnpauseMusic());

            Button bell = Kit.Button("Bell Rope", props, "Bell");
            // The randomizer is added with the Bells clips, and its PlaySound is hooked to the
            // bell rope's click.
            bell.onClick.AddListener(Kit.Add<SFXRandomizer>(bell.gameObject, "clips", AudioData.Bells).PlaySound);
            OnSoundEnd chimeListener = Kit.Add<OnSoundEnd>(Kit.Go("Chime Listener", props));
            // The chime action points OnWorldSoundEnd at this listener. The end of the chime then
            // raises EndOfSound, which increments "Chime Echoes".
            Kit.Get<UnityEvent>(chimeListener, "EndOfSound").AddListener(GameData.Counter("Chime Echoes").Increment);
            OutcomeActionSound chime = ScriptableObject.CreateInstance<OutcomeActionSound>();
            chime.WorldSoundPlay = AudioData.Chime;
            chime.OnWorldSoundEnd = chimeListener;
            Kit.Button("Wind Chime", props, "Chime", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Wind Chime", false, Kit.OutcomeNode("Ring", 0f, null, chime)) }.RunSequence);
            // Talk and Choir play the same clip and differ only in the string passed with it.
            Kit.Button("Talk Blip", props, "Talk", () => GameManager.instance.PlayWorldSound(AudioData.TalkBlip, "Talk"));
            Kit.Button("Choir Blip", props, "Choir", () => GameManager.instance.PlayWorldSound(AudioData.TalkBlip, "Choir"));
            // The radio buttons read SceneManager.instance when clicked, so they act on whichever
            // scene manager is current at that moment.
            Kit.Button("Radio On", props, "Radio On", () => AdventureCore.SceneManager.instance.PlayLoopedSound(AudioData.RadioSong));
            Kit.Button("Radio Off", props, "Radio Off", () => AdventureCore.SceneManager.instance.StopWorldSound(AudioData.RadioSong));
            Toggle soundOn = Kit.Ui("Sound On", props).AddComponent<Toggle>();
            soundOn.isOn = true;
            // The toggle starts on, and each change passes its new bool to MuteGame.SwitchMute.
            soundOn.onValueChanged.AddListener(soundOn.gameObject.AddComponent<MuteGame>().SwitchMute);

            Kit.Button("Cinema Ticket", props, "Cinema", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Cinema", false, Kit.OutcomeNode("Story", 0f, null,
                CutsceneAction("Movies/Music Room Story.mp4"))) }.RunSequence);
            // Two nodes: the travel cutscene with 0, then a change to FirstScene with 1.
            Kit.Button("Travel Ticket", props, "Travel", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Travel", false,
                Kit.OutcomeNode("Travel Movie", 0f, null, CutsceneAction("Movies/Travel.mp4")), Kit.OutcomeNode("Go", 1f, null, ChangeSceneAction(FirstScene))) }.RunSequence);
            // The tutorial is built once, when the scene is built. Each poster click passes that
            // same template to SpawnTutorial.
            TutorialTemplate tutorial = BuildRhythmTutorial();
            Kit.Button("Tutorial Poster", props, "Tutorial", () => GameManager.instance.Hud.SpawnTutorial(tutorial));

            // Name/value pairs give the scene manager its two ambient loops, a spawn point for
            // arrivals from FirstScene facing left, and the scene movie.
            GameSceneManager(Kit.Go("Scene Manager"), environment, extents,
                "ambientSounds", new[] { AudioData.Wind, AudioData.Fountain },
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = spawn.transform, Facing = Facing.Left } },
                "SceneMoviePlayer", sceneMovie);
            BuildSoundOverlay(MusicRoomCounters);
        }

        static void Switch(Transform parent, string name, string counter, CounterChangeType type, int value)
        {
            // The sequence is built once here, and each click runs that same sequence. The
            // button's label is its name.
            Kit.Button(name, parent, name, OutcomeData.CounterOutcome(GameData.Counter(counter), type, value).RunSequence);
        }

        /// <summary>
        /// Creates the action directly and sets its one field, in the same way as ChangeSceneAction
        /// below.
        /// </summary>
        static OutcomeActionCutscene CutsceneAction(string clip)
        {
            OutcomeActionCutscene action = ScriptableObject.CreateInstance<OutcomeActionCutscene>();
            action.ClipToPlay = clip;
            return action;
        }

        static OutcomeActionChangeScene ChangeSceneAction(string scene)
        {
            OutcomeActionChangeScene action = ScriptableObject.CreateInstance<OutcomeActionChangeScene>();
            action.GoToScene = scene;
            return action;
        }

        // A MoviePlayer with its media player child; the movie's length is the media player's Duration.
        static MoviePlayer BuildMoviePlayer(string name, float seconds, string clipPath, OutcomeSequence start, OutcomeSequence final)
        {
            GameObject go = Kit.Go(name);
            // "Duration" is set on the child " Media" object, not on the MoviePlayer. clipPath may
            // be null, as for the scene movie, and _deletePlayerOnFinish is false.
            Kit.Add<MediaPlayer>(Kit.Go(name + " Media", go.transform), "Duration", seconds);
            return Kit.Add<MoviePlayer>(go, "StartOutcome", start, "FinalOutcome", final, "_videoClipPath", clipPath, "_deletePlayerOnFinish", false);
        }

        // The tutorial prefab: two pages, each a video with a caption; Next/Previous switch the page and its video once prepared, Close removes it.
        static TutorialTemplate BuildRhythmTutorial()
        {
            // Everything up to EndAssets, the whole tutorial included, is made between these two
            // calls. The template is returned only after EndAssets.
            Engine.BeginAssets();
            GameObject go = Kit.Ui("Rhythm Tutorial", null);
            TutorialTemplate template = go.AddComponent<TutorialTemplate>();
            GameObject page1 = Kit.Ui("Tutorial Page 1", go.transform);
            // Both videos loop with a 4-second clip. Page 2 is made with false passed and its
            // video has playOnAwake off, while page 1's video keeps Unity's default of playing on
            // awake.
            VideoPlayer video1 = Kit.Add<VideoPlayer>(page1, "clip", new VideoClip("Tutorial Hit Notes", 4.0), "isLooping", true);
            Kit.Text("Tutorial Page 1 Text", page1.transform, "Click each note as it reaches its target.");
            GameObject page2 = Kit.Ui("Tutorial Page 2", go.transform, false);
            VideoPlayer video2 = Kit.Add<VideoPlayer>(page2, "clip", new VideoClip("Tutorial Misses", 4.0), "isLooping", true, "playOnAwake", false);
            Kit.Text("Tutorial Page 2 Text", page2.transform, "A missed note switches the music to its alternate track.");
            // Next on page 1 goes from video1 to video2; Previous on page 2 does the reverse.
            TurnPage(Kit.Button("Tutorial Next", page1.transform, "Next"), video1, video2);
            TurnPage(Kit.Button("Tutorial Previous", page2.transform, "Previous"), video2, video1);
            Kit.Button("Tutorial Close", go.transform, "Close", template.CloseTutorial);
            Engine.EndAssets();
            return template;
        }

        // Persistent calls with an object argument, as the inspector wires them: the argument is each call's target, so Instantiate aims them at the clone.
        static void TurnPage(Button button, VideoPlayer from, VideoPlayer to)
        {
            // The four listeners run in the order they are added: mark the old clip to disable,
            // show the new page, play the new clip once prepared, then hide the old page.
            button.onClick.AddListener(Call<VideoPlayer>(from, SetClipToDisable));
            button.onClick.AddListener(Call<GameObject>(to.gameObject, Show));
            button.onClick.AddListener(Call<VideoPlayer>(to, PlayVideoClipAfterPrepare));
            button.onClick.AddListener(Call<GameObject>(from.gameObject, Hide));
        }

        static UnityAction Call<T>(T argument, System.Action<T> staticMethod) where T : class
        {
            // CreateDelegate binds argument as the static method's first parameter, which gives a
            // parameterless UnityAction. That closed binding needs a reference-type argument,
            // hence the class constraint, and staticMethod must name a static method.
            return (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), argument, staticMethod.Method);
        }

        static void SetClipToDisable(VideoPlayer player)
        {
            // Looks up the template through the player's parents, so on a clone it reaches the
            // clone's own template.
            player.GetComponentInParent<TutorialTemplate>().SetClipToDisable(player);
        }

        static void PlayVideoClipAfterPrepare(VideoPlayer player)
        {
            player.GetComponentInParent<TutorialTemplate>().PlayVideoClipAfterPrepare(player);
        }

        static void Show(GameObject go)
        {
            go.SetActive(true);
        }

        static void Hide(GameObject go)
        {
            go.SetActive(false);
        }

        /// <summary>
        /// Both overlays show this list, the first scene's and the music room's.
        /// </summary>
        static readonly string[] MusicRoomCounters = { "Stop Music", "Mute Music", "Music Room Party", "Music Room Movie", "Movies Started", "Movies Finished", "Dance Movie Plays", "Chime Echoes", "TV On" };

        // The sound readout, with the counters that the scene shows beside it.
        static void BuildSoundOverlay(params string[] counters)
        {
            // Builds a canvas whose SoundOverlay writes into a text child. The counter names are
            // stored as names and looked up again on every frame.
            GameObject canvas = Kit.Ui("Sound Overlay", null);
            canvas.AddComponent<Canvas>();
            SoundOverlay overlay = canvas.AddComponent<SoundOverlay>();
            overlay.Text = Kit.Text("Sound", canvas.transform);
            overlay.Counters = counters;
        }
    }

    // What the player would hear and see of sound and video (the stand-ins make none), written each frame for `screen`.
    public class SoundOverlay : MonoBehaviour
    {
        public TMP_Text Text;
        public string[] Counters;

        /// <summary>
        /// Rewrites the whole text in every LateUpdate, so it reflects the state after that frame's
        /// updates.
        /// </summary>
        private void LateUpdate()
        {
            Text.text = Describe();
        }

        private string Describe()
        {
            GameManager game = GameManager.instance;
            StringBuilder s = new StringBuilder();
            // The mixer and the snapshot array are read from non-public fields through Kit.Get.
            AudioMixer mixer = Kit.Get<AudioMixer>(game.AudioSourceManager, "mixer");
            // The active snapshot's position in MusicManager's snapshot array picks the music
            // source; -1 means no match. Example: a match at 1 gives ActiveSources[1], and no
            // match gives null, shown as "silence".
            int heard = System.Array.IndexOf(Kit.Get<AudioMixerSnapshot[]>(game.MusicManager, "_mixerSnapshots"), mixer.activeSnapshot);
            AudioSource music = heard >= 0 ? game.MusicManager.ActiveSources[heard] : null;
            // No source shows "silence". A playing source shows its clip's name; a source that is
            // not playing shows its clip name plus "(not playing)", or "none" if it has no clip.
            s.Append("music ").Append(music == null ? "silence" : music.isPlaying ? music.clip.name : music.clip != null ? music.clip.name + " (not playing)" : "none")
                .Append(" | snapshot ").Append(mixer.activeSnapshot != null ? mixer.activeSnapshot.name : "none")
                .Append(" | volume ").Append((music ?? game.MusicManager.ActiveSources[0]).volume.ToString("0.00")).AppendLine();
            // Lists the playing sources under AudioSourceManager and FootstepSFXManager, each with
            // its mixer group and ", loop" when looping.
            s.Append("sounds ").AppendLine(string.Join(", ", game.AudioSourceManager.GetComponentsInChildren<AudioSource>().Concat(game.FootstepSFXManager.GetComponentsInChildren<AudioSource>()).Where(a => a.isPlaying)
                .Select(a => a.clip.name + " [" + a.outputAudioMixerGroup.name + (a.loop ? ", loop" : "") + "]")));
            // The "MasterVol" parameter of the mixer is printed with one decimal place, followed
            // by the listener volume.
            mixer.GetFloat("MasterVol", out float effects);
            // Lists every playing AudioSource tagged "SFX" in the loaded scenes, such as the clock
            // or the radio static.
            s.Append("effects ").Append(effects.ToString("0.0")).Append(" dB | listener ").Append(AudioListener.volume)
                .Append(" | scene sfx ").AppendLine(string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(a => a.CompareTag("SFX") && a.isPlaying).Select(a => a.name + " " + a.heardClip.name + " " + a.volume.ToString("0.00"))));
            // Playing MediaPlayers show their path, with "(loop)" when looping, followed by
            // playing VideoPlayers' clip names.
            s.Append("video ").Append(string.Join(", ", Object.FindObjectsOfType<MediaPlayer>().Where(m => m.IsPlaying()).Select(m => m.m_VideoPath + (m.m_Loop ? " (loop)" : ""))
                .Concat(Object.FindObjectsOfType<VideoPlayer>().Where(v => v.isPlaying).Select(v => v.clip.name)))).AppendLine();
            Hud hud = game.Hud;
            // With no SceneManager instance there is no hero, and the hero part reads "free".
            Hero hero = AdventureCore.SceneManager.instance != null ? AdventureCore.SceneManager.instance.CurrentHero : null;
            // The HUD counts as shown when its "Fixtures" child is active. The pause menu reads
            // "on" unless disablePauseMenu is set.
            s.Append("hud ").Append(hud.transform.Find("Fixtures").gameObject.activeSelf ? "shown" : "hidden")
                .Append(" | cursor ").Append(AdventureCore.Cursor.instance.visible ? "shown" : "hidden")
                .Append(" | hero ").Append(hero != null && !hero.CanMove ? "paused" : "free")
                .Append(" | camera ").Append(FollowCamera.Instance.enabled ? "on" : "off")
                .Append(" | click catcher ").Append(hud.IsClickCatcherActive() ? "on" : "off")
                .Append(" | pause menu ").AppendLine(hud.disablePauseMenu ? "off" : "on");
            // An empty counter list drops the "counters " label, and Join yields nothing.
            // Otherwise each entry reads as the name followed by its value.
            s.Append(Counters.Length > 0 ? "counters " : "").Append(string.Join(", ", Counters.Select(c => c + " " + GameData.Counter(c).GetValue())));
            return s.ToString();
        }
    }
}
