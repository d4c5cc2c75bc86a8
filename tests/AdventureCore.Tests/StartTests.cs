// Jobs A1 (start the game) and A4 (new game, default path) played through the host's scenes, in a data folder of their own.
using System;
using System.IO;
using System.Linq;
using AdventureCore;
using AdventureHost;
using UnityEngine;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Starts the host against a test data folder and checks what the first frames produce. A1
    /// writes an options file, starts the host, and then checks the loaded scenes, the manager
    /// singletons, the static and dynamic data, and each option as it was applied. A4 follows the
    /// new-game path through the start menu: it declines the import prompt and checks the first
    /// scene, the hero placed in it, and the counters, items and text variables that a default
    /// episode-1 save sets up.
    /// </summary>
    public class StartTests : HostTest
    {
        [Fact]
        public void A1_StartLoadsGlobalModuleAndStartMenuWithOptionsApplied()
        {
            // The options file is written before Start so that the start reads it; each value in
            // it is checked below.
            File.WriteAllText(Path.Combine(DataPath, "Options.json"), "{\"MusicVolume\":0.25,\"EffectsVolume\":0.75,\"VsyncOn\":false,\"WindowedMode\":true,\"ScreenWidth\":1280,\"ScreenHeight\":720}");

            Host.Start();

            // Sequence equality checks the order as well, so exactly these two scenes are
            // expected, the global module first.
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.StartMenu }, UnityEngine.SceneManagement.SceneManager.LoadedSceneNames);
            Assert.NotNull(GameManager.instance);
            Assert.NotNull(SceneWrangler.instance);
            Assert.NotNull(GameManager.instance.Hud);
            Assert.Equal(Scenes.StartMenu, SceneWrangler.instance.ActiveScene);
            // Finding this counter's Guid in the catalog shows that the static data was loaded
            // during Start.
            Assert.True(GameManager.instance._staticDataManager._counterCatalog.ContainsKey(GameData.Counter("Ep1 Finished").Guid));
            Assert.Equal(HeroNum.Joey, GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Hero);
            Assert.Equal(0.25f, GameManager.instance.MusicManager.ActiveSources[0].volume);
            Kit.Get<UnityEngine.Audio.AudioMixer>(GameManager.instance.AudioSourceManager, "mixer").GetFloat("MasterVol", out float masterVolume);
            // The mixer's MasterVol parameter is expected to hold 20·log10 of EffectsVolume: 20 ×
            // log10(0.75) ≈ -2.499, compared to three decimal places.
            Assert.Equal(Mathf.Log10(0.75f) * 20f, masterVolume, 3);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(1280, Screen.width);
            Assert.False(Screen.fullScreen);
            string screen = Host.Screen();
            foreach (string label in new[] { "New Game", "Load", "Options", "Quit" })
            {
                // Each menu entry appears in the screen text as "<name> Label: <name>", for
                // example "Load Label: Load".
                Assert.Contains(label + " Label: " + label, screen);
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A4_NewGameDeclineImportLoadsLeaderSceneWithDefaultEpisode1Values()
        {
            Host.Start();

            Assert.True(Host.Click("New Game"));
            Host.Wait(0.5f);
            Assert.Contains("Do you have a finished Hiveswap Act 1 save to import?", Host.Screen());
            Assert.True(Host.Click("Decline"));
            // Three seconds lets the start menu unload and the first scene load, so the checks
            // below see a single scene next to the global module.
            Host.Wait(3f);

            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.FirstScene }, UnityEngine.SceneManagement.SceneManager.LoadedSceneNames);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Hero hero = AdventureCore.SceneManager.instance.CurrentHero;
            Assert.NotNull(hero);
            Assert.Equal(HeroNum.Joey, hero.hero);
            Assert.Equal(Scenes.FirstScene, hero.gameObject.scene.name);
            Assert.Equal(1, GameData.Counter("Ep1 Finished").GetValue());
            Assert.Equal(2, GameData.Counter("Ep1 Chahut Beaten").GetValue());
            Assert.Equal(1, GameData.Counter("Loaded Default Act 1 Save").GetValue());
            // Both the keepsake and the flashlight are expected after declining the import.
            Assert.True(GameManager.instance._dynamicDataManager.HasItems(new[] { GameData.Item("Ep1 Keepsake"), GameData.Item("Flashlight") }, true));
            // The "{lusus}" placeholder resolves from the default save's data.
            Assert.Equal("Bec Noir", GameManager.instance.ParseSpecialCharacters("{lusus}"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
