// The "Global Module" scene: managers, cameras, audio, cursor, event system, fader and the Hud, kept for the whole game.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Cursor = AdventureCore.Cursor;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the persistent global objects. GameData.Build runs first because later lines read
        /// its counters, catalog, heroes and save data. The GameManager is created early with its
        /// data managers. Its Hud, camera, music and audio references are set in one Kit.Set at the
        /// end, once those objects exist.
        /// </summary>
        static void BuildGlobalModule()
        {
            GameData.Build();
            // Default, Leader Footsteps and Follower Footsteps are children of Master. The two
            // footstep groups are handed to FootstepSFXData below as the leader and non-leader
            // outputs.
            AudioMixer mixer = new AudioMixer { name = "Master Mixer" };
            AudioMixerGroup master = mixer.AddGroup("Master");
            mixer.AddGroup("Default", master);
            AudioMixerGroup leaderSteps = mixer.AddGroup("Leader Footsteps", master);
            AudioMixerGroup followerSteps = mixer.AddGroup("Follower Footsteps", master);

            GameObject managers = Kit.Go("Game Manager");
            SaveManager saveManager = Kit.Add<SaveManager>(managers, "ep1LoadData", GameData.Ep1Import,
                "DefaultAct1SaveData", GameData.DefaultAct1SaveData, "LoadedDefaultAct1SaveCounter", GameData.Counter("Loaded Default Act 1 Save"));
            StaticDataManager staticData = Kit.Add<StaticDataManager>(managers, "_staticDataCatalog", GameData.Catalog, "_heroData", GameData.Heroes,
                "NPCStartingStates", GameData.NPCStartingStates, "_SceneNameToBackgrounds", GameData.SceneBackgrounds);
            DynamicDataManager dynamicData = Kit.Add<DynamicDataManager>(managers);
            NPCManager npcManager = Kit.Add<NPCManager>(managers);
            // AudioClip.Create makes an empty clip: 22050 mono samples at 44100 Hz is half a
            // second.
            GameManager gameManager = Kit.Add<GameManager>(managers, "_saveManager", saveManager, "_staticDataManager", staticData,
                "_dynamicDataManager", dynamicData, "NPCManager", npcManager,
                "itemAddedSound", AudioClip.Create("Item Added", 22050, 1, 44100, false));
            Kit.Set(gameManager, "_globalCounterChangeOutcomes", DataJobsData.GlobalOutcomes);

            GameObject mainCamera = Kit.Go("Main Camera");
            mainCamera.tag = "MainCamera";
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            // An orthographic size of 5.4 shows 10.8 world units vertically, the height of every
            // CameraExtents built in these files.
            Kit.Add<Camera>(mainCamera, "orthographicSize", 5.4f);
            mainCamera.AddComponent<Physics2DRaycaster>();
            mainCamera.AddComponent<FollowCamera>();
            mainCamera.AddComponent<ZoomCamera>();
            mainCamera.AddComponent<Letterboxing>();
            // The close-up camera starts inactive. Its ZoomCamera is pointed at its own Camera,
            // while the main camera's ZoomCamera gets no TargetCamera here.
            GameObject closeupCamera = Kit.Go("Closeup Camera", null, false);
            closeupCamera.AddComponent<Camera>();
            ZoomCamera zoomCamera = closeupCamera.AddComponent<ZoomCamera>();
            zoomCamera.TargetCamera = closeupCamera.GetComponent<Camera>();
            Kit.Add<Blur>(closeupCamera, "rbShader", new Shader { name = "Blur" });
            closeupCamera.AddComponent<Physics2DRaycaster>();
            Kit.Add<Blur>(mainCamera, "rbShader", new Shader { name = "Blur" });
            // Both blur components get new shader objects identified only by name. The radial blur
            // starts with blurAmount 0.
            Kit.Add<RadialBlur>(mainCamera, "rbShader", new Shader { name = "Radial Blur" }, "blurAmount", 0f);
            mainCamera.AddComponent<PostProcess.BlinkEffect>();
            Camera uiCamera = Kit.Go("UI Camera").AddComponent<Camera>();

            GameObject music = Kit.Go("Music Manager");
            // Of the four sources, the first two become ActiveSources and the last two
            // ReserveSources.
            AudioSource[] musicSources = { music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>() };
            MusicManager musicManager = Kit.Add<MusicManager>(music, "ActiveSources", new List<AudioSource> { musicSources[0], musicSources[1] },
                "ReserveSources", new List<AudioSource> { musicSources[2], musicSources[3] },
                "_silence", mixer.AddSnapshot("Silence"),
                "_mixerSnapshots", new[] { mixer.AddSnapshot("Music A"), mixer.AddSnapshot("Music B") },
                "StopMusicCounter", GameData.Counter("Stop Music"), "MuteMusicCounter", GameData.Counter("Mute Music"));
            // These three calls take the finished MusicManager, so they must come after it is
            // added.
            AnimatorData.AddMusic(musicManager);
            AudioData.AddTo(mixer, master, musicManager);
            BuildSceneFlowGlobals(musicManager);

            // One sound player, built as an asset because its parent is null, is the
            // ObjectTemplate for both the general sound pool and the footstep pool.
            AudioSourceObject soundTemplate = BuildSoundPlayer("Sound Player", null);
            GameObject sounds = BuildSoundPool("Audio Source Manager", "Sound", 4);
            AudioSourceManager audioSourceManager = Kit.Add<AudioSourceManager>(sounds, "ObjectTemplate", soundTemplate, "mixer", mixer);
            AmbientAudioManager ambientAudioManager = sounds.AddComponent<AmbientAudioManager>();
            GameObject steps = BuildSoundPool("Footstep SFX", "Footstep", 2);
            // Each footstep clip is 8820 samples at 44100 Hz, which is 0.2 seconds, with one clip
            // per floor type.
            FootstepSFXData footsteps = Kit.Add<FootstepSFXData>(steps, "ObjectTemplate", soundTemplate, "mixer", mixer,
                "genericFloorSFX", new[] { AudioClip.Create("Step Generic", 8820, 1, 44100, false) },
                "grassFloorSFX", new[] { AudioClip.Create("Step Grass", 8820, 1, 44100, false) },
                "woodFloorSFX", new[] { AudioClip.Create("Step Wood", 8820, 1, 44100, false) },
                "leaderGroup", leaderSteps, "nonLeaderGroup", followerSteps);

            // The Hud is built against the UI camera, which the fader canvas also renders through.
            Hud hud = BuildHud(null, uiCamera);

            GameObject faderCanvas = Kit.Ui("Fader Canvas", null);
            Kit.Add<Canvas>(faderCanvas, "renderMode", RenderMode.ScreenSpaceCamera, "worldCamera", uiCamera);
            // The fader is a black image that starts inactive. SceneWrangler receives it together
            // with the music manager, the Hud and StartMenu as the start scene.
            Image fader = Kit.Image("Fader", faderCanvas.transform, false);
            fader.color = Color.black;
            Kit.Add<SceneWrangler>(Kit.Go("Scene Wrangler"), "_fader", fader, "_musicManager", musicManager, "_startScene", StartMenu, "Hud", hud);

            GameObject cursorCanvas = Kit.Ui("Cursor Canvas", null);
            Kit.Add<Canvas>(cursorCanvas, "renderMode", RenderMode.ScreenSpaceOverlay);
            GameObject cursor = Kit.Ui("Cursor", cursorCanvas.transform);
            cursor.AddComponent<Image>();
            cursor.AddComponent<Animator>().runtimeAnimatorController = BuildCursorController();
            // The Cursor gets two 32 by 32 textures, the normal cursor and a transparent one. Its
            // animator controller comes from BuildCursorController.
            Kit.Add<Cursor>(cursor, "_cursorImg", new Texture2D(32, 32) { name = "Cursor" }, "_transparentCursor", new Texture2D(32, 32) { name = "Transparent Cursor" });

            Kit.Go("EventSystem").AddComponent<EventSystem>();

            // This wiring needs the Hud, the cameras, the music manager and the audio managers
            // built above, so it runs last.
            Kit.Set(gameManager, "_hud", hud, "_mainCamera", mainCamera.GetComponent<Camera>(), "CloseupCamera", zoomCamera, "_uiCamera", uiCamera,
                "_musicManager", musicManager, "_audioSourceManager", audioSourceManager, "_AmbientAudioManager", ambientAudioManager, "_footstepSFXManager", footsteps);
        }

        // A sound player (AudioSourceObject with its AudioSource): a prefab asset when parent is null.
        static AudioSourceObject BuildSoundPlayer(string name, Transform parent)
        {
            // BeginAssets and EndAssets are both keyed on the same null test, so they stay paired.
            // With a parent, the player is an ordinary child object.
            if (parent == null)
            {
                Engine.BeginAssets();
            }
            GameObject player = Kit.Go(name, parent);
            player.AddComponent<AudioSource>();
            AudioSourceObject sound = player.AddComponent<AudioSourceObject>();
            if (parent == null)
            {
                Engine.EndAssets();
            }
            return sound;
        }

        static GameObject BuildSoundPool(string name, string playerName, int count)
        {
            GameObject pool = Kit.Go(name);
            // Numbering runs from 1 through count inclusive, so count 4 gives Sound 1 to Sound 4.
            // A count of 0 leaves the pool with no players.
            for (int i = 1; i <= count; i++)
            {
                BuildSoundPlayer(playerName + " " + i, pool.transform);
            }
            return pool;
        }
    }
}
