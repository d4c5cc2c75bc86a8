// Jobs C1-C6 (save, list, load, autosave and quicksave, audio and video options) played through the host's scenes, in a data folder of their own.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using AdventureHost;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Drives the host game through its real menus, keys and clickable scene spots to check saving,
    /// the save and load lists, loading, autosave, quicksave and checkpoint saves, and the audio
    /// and video options. Each test runs in its own data folder. Tests reach the result on disk by
    /// unzipping the gzip .sav files under Saves and Saves/Autosaves into JSON, and by reading
    /// Options.json as text. Helpers click a named object and then wait for frames, so many asserts
    /// depend on the waits they are given. Some tests seed old saves with fixed write times so the
    /// list order and the pruning can be predicted.
    /// </summary>
    public class SaveTests : HostTest
    {
        private string Saves
        {
            get { return Path.Combine(DataPath, "Saves"); }
        }

        private string Autosaves
        {
            get { return Path.Combine(DataPath, "Saves", "Autosaves"); }
        }

        private string OptionsFile
        {
            get { return Path.Combine(DataPath, "Options.json"); }
        }

        /// <summary>
        /// Fails the test with the object's name if the click does not land, then lets the host run
        /// for the given seconds so menus and scene loads can settle.
        /// </summary>
        private static void Use(string name, float wait = 0.3f)
        {
            Assert.True(Host.Click(name), name);
            Host.Wait(wait);
        }

        /// <summary>
        /// Opens the pause menu and then one of its buttons, with half a second after each so the
        /// next dialog exists before it is searched for.
        /// </summary>
        private static void OpenFromPauseMenu(string button)
        {
            Use("Menu", 0.5f);
            Use(button, 0.5f);
        }

        // Saves under the name the save dialog offers, with what the player types after it.
        private static string SaveAsOffered(string typed = "")
        {
            OpenFromPauseMenu("Save Game");
            Assert.True(Host.Click("Save Name"));
            Host.Type(typed);
            // Read before clicking Save, because saving closes the dialog (C1 checks that it is
            // gone) and the field could no longer be found afterwards.
            string name = GameObject.Find("Save Name").GetComponent<InputField>().text;
            Use("Save", 0.5f);
            return name;
        }

        /// <summary>
        /// Opens the lusus portrait, types the name into its field and confirms it with the "Save
        /// Name" button.
        /// </summary>
        private static void NameLusus(string name)
        {
            Use("Lusus Portrait");
            Assert.True(Host.Click("Name Field"));
            Assert.True(Host.Type(name));
            Use("Save Name");
        }

        private static string Readout(string line)
        {
            return GameObject.Find(line).GetComponent<TMP_Text>().text;
        }

        private static int Value(string counter)
        {
            // Looks up the counter by name in the game data and returns its current value from the
            // running scene manager.
            return AdventureCore.SceneManager.instance.GetCounterValue(GameData.Counter(counter));
        }

        private static string ReadSave(string path)
        {
            // Save files are gzip-compressed UTF-8 JSON, so the text is read through a
            // decompressing stream.
            using (GZipStream gz = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gz, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static CrystalGameState ReadState(string path)
        {
            return JsonUtility.FromJson<CrystalGameState>(ReadSave(path));
        }

        private static void WriteSave(string path, DateTime time)
        {
            // The folder is created first because a test may seed saves before any game has made
            // the Autosaves folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (GZipStream gz = new GZipStream(File.Create(path), CompressionMode.Compress))
            {
                // An empty JSON object is enough for the lists and the pruning, which go by file
                // name and write time here.
                gz.Write(Encoding.UTF8.GetBytes("{}"));
            }
            // The write time is set after the stream is closed, so closing the file cannot
            // overwrite it. Tests set it to control the newest-first order.
            File.SetLastWriteTime(path, time);
        }

        private string[] AutosaveNames()
        {
            // The names carry the date in year-month-day order, so sorting them as text gives
            // oldest to newest for the names these tests write.
            return Directory.GetFiles(Autosaves, "AUTOSAVE - *.sav").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();
        }

        private static void AssertViewport(float x, float y, float width, float height)
        {
            Rect rect = Camera.main.rect;
            // Compares all four viewport values at once with a tolerance of 1e-4, since the
            // letterbox fractions come from float division.
            Assert.Equal(new[] { x, y, width, height }, new[] { rect.x, rect.y, rect.width, rect.height }, (a, b) => Math.Abs(a - b) < 1e-4f);
        }

        private static SaveGameDialogEntry[] ListedEntries()
        {
            // Returns the entries under the load dialog's _entryContainer in hierarchy order,
            // which the tests treat as the order shown on screen.
            return UnityEngine.Object.FindObjectOfType<LoadGameDialog>()._entryContainer.GetComponentsInChildren<SaveGameDialogEntry>();
        }

        [Fact]
        public void C1_SaveDialogOffersANameWritesGzipJsonAndAsksBeforeOverwriting()
        {
            NewGame();
            OpenFromPauseMenu("Save Game");
            InputField name = GameObject.Find("Save Name").GetComponent<InputField>();
            // The offered name is "Save Game " followed by the number of .sav files in all
            // subfolders, so the autosave that a new game writes is counted too.
            Assert.Equal("Save Game " + Directory.GetFiles(Saves, "*.sav", SearchOption.AllDirectories).Length, name.text);
            string slot = name.text;
            string path = Path.Combine(Saves, slot + ".sav");

            Use("Save", 0.5f);
            // The file must hold exactly what JsonUtility makes from the live game state, once it
            // is unzipped.
            Assert.Equal(JsonUtility.ToJson(GameManager.instance._saveManager.GameState), ReadSave(path));
            Assert.Equal(Scenes.FirstScene, ReadState(path).Parties[0].Leader.Scene);
            Assert.Null(GameObject.Find("Save Game Dialog"));

            GameManager.instance._dynamicDataManager.AddItems(new[] { GameData.Item("Coin") });
            OpenFromPauseMenu("Save Game");
            // Clicking an existing entry copies its name into the name field, so the next Save
            // aims at that same file.
            Use("Entry: " + slot, 0f);
            Assert.Equal(slot, name.text);
            Use("Save");
            Assert.NotNull(GameObject.Find("Overwrite Dialog"));
            // While the overwrite prompt is open, the file on disk must still be the old save,
            // without the Coin added since.
            Assert.DoesNotContain(GameData.Item("Coin").Guid, ReadSave(path));
            Use("Overwrite", 0.5f);

            CrystalGameState saved = ReadState(path);
            Assert.Contains(saved.Parties[0].Leader.Inventory, r => r.Guid == GameData.Item("Coin").Guid);
            // Every named thing in the catalog must be written, not only the ones that changed.
            Assert.Equal(GameData.Catalog.NamedThings.Count, saved.NamedThings.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C1_NameWithAnInvalidCharacterIsRefusedAndSaveAfterDeleteDoesNothing()
        {
            NewGame();
            OpenFromPauseMenu("Save Game");
            Assert.True(Host.Click("Save Name"));
            // The slash cannot be used in a file name, so the Save button must turn
            // non-interactable and a click on it must write nothing.
            Assert.True(Host.Type("/Attic"));
            Assert.False(GameObject.Find("Save").GetComponent<Button>().IsInteractable());
            Use("Save");
            Assert.Empty(Directory.GetFiles(Saves, "*.sav"));

            // The autosave from the new game is the only file in Autosaves, and it also appears in
            // the save dialog's list.
            string autosave = Path.GetFileNameWithoutExtension(Assert.Single(Directory.GetFiles(Autosaves)));
            Use("Entry: " + autosave, 0f);
            Use("Delete", 0f);
            // Deleting the selected autosave leaves no .sav anywhere. After that, Save is disabled
            // and a click on it neither writes a file nor closes the dialog.
            Assert.Empty(Directory.GetFiles(Saves, "*.sav", SearchOption.AllDirectories));
            Assert.False(GameObject.Find("Save").GetComponent<Button>().IsInteractable());
            Use("Save", 0.5f);
            Assert.Empty(Directory.GetFiles(Saves, "*.sav", SearchOption.AllDirectories));
            Assert.NotNull(GameObject.Find("Save Game Dialog"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C2_LoadDialogListsSavesNewestFirstWithTimesAndPreviewsAndDeletesOne()
        {
            NewGame();
            string room = SaveAsOffered(" Room");
            Use("Data Room Door", 3f);
            // Entering the Data Room writes autosaves, which are removed here so that the F2
            // quicksave below is the only file in Autosaves.
            Array.ForEach(Directory.GetFiles(Autosaves), File.Delete);
            string dark = SaveAsOffered(" Dark");
            Use("Supply Crate");
            string lit = SaveAsOffered(" Lit");
            Host.Key(KeyCode.F2);
            string quick = Path.GetFileNameWithoutExtension(Assert.Single(Directory.GetFiles(Autosaves)));
            // Fixed times set the order by write time: room at 12:00, the quicksave at 11:30, lit
            // at 11:00 and dark at 10:00. Quicksaves are listed with the normal saves.
            DateTime day = new DateTime(2026, 3, 4);
            File.SetLastWriteTime(Path.Combine(Saves, room + ".sav"), day.AddHours(12));
            File.SetLastWriteTime(Path.Combine(Saves, dark + ".sav"), day.AddHours(10));
            File.SetLastWriteTime(Path.Combine(Saves, lit + ".sav"), day.AddHours(11));
            File.SetLastWriteTime(Path.Combine(Autosaves, quick + ".sav"), day.AddHours(11.5));

            OpenFromPauseMenu("Load Game");
            SaveGameDialogEntry[] entries = ListedEntries();
            Assert.Equal(new[] { room, quick, lit, dark }, entries.Select(e => e.Text));
            Assert.Equal(new[] { "Save Slot 1", "Save Slot 2", "Save Slot 3", "Save Slot 4" }, entries.Select(e => e.SaveSlotText));
            // The format is hours:minutes, then month/day/two-digit year. For example, 2026-03-04
            // plus 11.5 hours shows as "11:30 - 03/04/26".
            Assert.Equal(new[] { "12:00 - 03/04/26", "11:30 - 03/04/26", "11:00 - 03/04/26", "10:00 - 03/04/26" }, entries.Select(e => e.TimeStamp));
            // Previews follow the scene and state at save time. The room save was made in the
            // first scene and gets the default picture. Saves made after the Supply Crate gave the
            // Torch show the torchlit Data Room.
            Assert.Equal(new[] { "Default Save Preview", "Data Room By Torchlight", "Data Room By Torchlight", "Data Room" }, entries.Select(e => e.PreviewImg.name));

            Use("Entry: " + lit, 0f);
            Use("Delete Save", 0f);
            Assert.False(File.Exists(Path.Combine(Saves, lit + ".sav")));
            entries = ListedEntries();
            Assert.Equal(new[] { room, quick, dark }, entries.Select(e => e.Text));
            // Slot numbers follow the position in the list, so after lit is deleted, dark moves up
            // from slot 4 to slot 3.
            Assert.Equal("Save Slot 3", entries[2].SaveSlotText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C3_InGameLoadBringsBackTheSavedStateSceneAndPosition()
        {
            NewGame();
            Use("Data Room Door", 3f);
            // Sets up state of every kind before saving: a counter, an item, an ability, a device
            // and a party member, then a lusus name, an NPC location and an exact hero position.
            foreach (string spot in new[] { "Dial Turn", "Supply Crate", "Psionic Tome", "Chirpbox Shelf", "Call Jude" })
            {
                Use(spot);
            }
            NameLusus("Mutie");
            NPCManager npcs = GameManager.instance.NPCManager;
            npcs.SetNPCSceneLocation(OutcomeData.Porter, "Porter Attic", "Attic Stairs", false);
            AdventureCore.SceneManager.instance.CurrentHero.transform.position = new Vector3(2f, -3f, 0f);
            string slot = SaveAsOffered();

            // Undoes each of those changes after saving, so every assert after the load can only
            // pass if the loaded save restored it.
            foreach (string spot in new[] { "Dial Turn", "Drop Rope", "Forget Telekinesis", "Return Chirpbox", "Dismiss Jude" })
            {
                Use(spot);
            }
            NameLusus("Zed");
            npcs.SetNPCSceneLocation(OutcomeData.Porter, "Porter Lodge", "Lodge Door", false);
            Use("Joey Room Door", 3f);

            OpenFromPauseMenu("Load Game");
            Use("Entry: " + slot, 0f);
            Use("Load", 4f);

            Assert.Equal(Scenes.DataRoom, SceneWrangler.instance.ActiveScene);
            Assert.Equal(new Vector3(2f, -3f, 0f), AdventureCore.SceneManager.instance.CurrentHero.transform.position);
            Assert.Equal(1, Value("Dial"));
            Assert.Equal("Items: Rope, Torch, Ep1 Keepsake, Flashlight | Abilities: Telekinesis | Devices: Chirpbox", Readout("Pack Readout"));
            Assert.StartsWith("Party: Joey + Jude", Readout("Party Readout"));
            Assert.StartsWith("Lusus: Mutie", Readout("Name Readout"));
            // Reads the NPC manager's _currentNPCData directly, because the porter's scene has no
            // readout on screen.
            Assert.Equal("Porter Attic", Kit.Get<Dictionary<NPCId, NPCStateData>>(npcs, "_currentNPCData")[OutcomeData.Porter].Scene);
            // One inventory slot must be built for each of the four restored items. Fewer or more
            // slots would mean the HUD was not rebuilt from the loaded state.
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<InventorySlot>().Length);
            Assert.Equal(HudState.Explore, GameManager.instance.Hud.State);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C3_LoadingACorruptSaveKeepsTheGameAsItIs()
        {
            NewGame();
            string slot = SaveAsOffered();
            string path = Path.Combine(Saves, slot + ".sav");
            byte[] bytes = File.ReadAllBytes(path);
            // Cuts the gzip file in half, so it cannot be unzipped or parsed. The load must then
            // fail without changing anything.
            File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
            Use("Data Room Door", 3f);
            Use("Supply Crate");

            OpenFromPauseMenu("Load Game");
            Use("Entry: " + slot, 0f);
            Use("Load", 4f);
            Assert.Equal(Scenes.DataRoom, SceneWrangler.instance.ActiveScene);
            // The Torch, taken after the save, must still be there. That shows the live game was
            // neither replaced nor reset.
            Assert.Contains("Torch", Readout("Pack Readout"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C3_SubmittingAStartMenuEntryLoadsThatSaveFromItsOwnFolder()
        {
            NewGame();
            Use("Data Room Door", 3f);
            Use("Supply Crate");
            string slot = SaveAsOffered();
            string autosave = Path.GetFileNameWithoutExtension(Directory.GetFiles(Autosaves).First());

            Host.Start();
            Use("Load", 0.5f);
            // Clicking the autosave selects it in the list, and then the event system's selection
            // moves to the manual save. Return must load the entry that is submitted, from Saves,
            // not the clicked autosave from Autosaves.
            Use("Entry: " + autosave, 0f);
            EventSystem.current.SetSelectedGameObject(Host.Find("Entry: " + slot));
            Host.Key(KeyCode.Return);
            Host.Wait(4f);

            Assert.Equal(Scenes.DataRoom, SceneWrangler.instance.ActiveScene);
            Assert.Contains("Torch", Readout("Pack Readout"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C4_F2QuicksaveReplacesThePreviousOneAndF9LoadsIt()
        {
            string old = Path.Combine(Autosaves, "QUICKSAVE - 2020-01-01 00.00.00.sav");
            // An older quicksave is seeded first, so the test can tell whether F2 replaces it or
            // adds a second one.
            WriteSave(old, new DateTime(2020, 1, 1));
            NewGame();
            Use("Data Room Door", 3f);
            Use("Dial Turn");

            Host.Key(KeyCode.F2);
            string quick = Assert.Single(Directory.GetFiles(Autosaves, "QUICKSAVE - *.sav"));
            Assert.NotEqual(old, quick);
            // The options file records the name of the new quicksave as LastSave, and F9 uses that
            // name.
            Assert.Contains("\"LastSave\":\"" + Path.GetFileNameWithoutExtension(quick) + "\"", File.ReadAllText(OptionsFile));
            Use("Dial Turn");
            Use("Supply Crate");
            Host.Key(KeyCode.F9);
            Host.Wait(4f);

            Assert.Equal(Scenes.DataRoom, SceneWrangler.instance.ActiveScene);
            // The second Dial Turn and the Torch came after the quicksave, so after F9 the counter
            // is back at 1 and the Torch is gone.
            Assert.Equal(1, Value("Dial"));
            Assert.DoesNotContain("Torch", Readout("Pack Readout"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C4_AutosaveWaitsForFreeExploringAndKeepsTheNewestFive()
        {
            // Seeds five autosaves dated the first to the fifth of January 2020. Starting a new
            // game then adds one and deletes the oldest.
            for (int day = 1; day <= 5; day++)
            {
                WriteSave(Path.Combine(Autosaves, "AUTOSAVE - 2020-01-0" + day + " 00.00.00.sav"), new DateTime(2020, 1, day));
            }
            NewGame();
            string[] kept = AutosaveNames();
            Assert.Equal(5, kept.Length);
            Assert.DoesNotContain("AUTOSAVE - 2020-01-01 00.00.00", kept);

            SaveManager saves = GameManager.instance._saveManager;
            // Waits more than a second because autosave names are stamped to the second. Without
            // it, a new autosave could get the same name as the one the new game just wrote.
            Thread.Sleep(1100);
            // Sets the private countdown close to zero, so the timer runs out during each
            // one-second wait below. BlockSaving, paused hero movement and a message on the HUD
            // must each hold the autosave back.
            Kit.Set(saves, "_autosaveTimer", 0.5f);
            AdventureCore.SceneManager.instance.BlockSaving = true;
            Host.Wait(1f);
            Assert.Equal(kept, AutosaveNames());
            AdventureCore.SceneManager.instance.BlockSaving = false;
            Hero hero = AdventureCore.SceneManager.instance.CurrentHero;
            hero.PauseMovement();
            Host.Wait(1f);
            Assert.Equal(kept, AutosaveNames());
            hero.UnPauseMovement();
            Use("Backpack");
            Assert.Equal(HudState.Message, GameManager.instance.Hud.State);
            Host.Wait(1f);
            Assert.Equal(kept, AutosaveNames());

            // Space closes the message. The autosave that was held back is then written, the
            // oldest left (the second of January) is deleted, five remain and the timer starts
            // again.
            Host.Key(KeyCode.Space);
            Host.Wait(0.5f);
            string[] after = AutosaveNames();
            Assert.Equal(5, after.Length);
            Assert.DoesNotContain("AUTOSAVE - 2020-01-02 00.00.00", after);
            Assert.Single(after.Except(kept));
            Assert.True(saves.IsAutosaveTimerRunning());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C4_NoAutosaveAtAnAutosavedCheckpointDeletesNoOlderOne()
        {
            for (int day = 1; day <= 5; day++)
            {
                WriteSave(Path.Combine(Autosaves, "AUTOSAVE - 2020-01-0" + day + " 00.00.00.sav"), new DateTime(2020, 1, day));
            }
            NewGame();
            Use("Checkpoint Stone");
            SaveManager saves = GameManager.instance._saveManager;
            Thread.Sleep(1100);
            // Lets the timer run out twice while a checkpoint is active. No autosave may be
            // written and none of the five may be deleted.
            for (int fire = 0; fire < 2; fire++)
            {
                Kit.Set(saves, "_autosaveTimer", 0.1f);
                Host.Wait(0.3f);
            }
            Assert.Equal(5, AutosaveNames().Length);
        }

        [Fact]
        public void C4_CheckpointIsWrittenByTheNextSavesAndLoadedByTheRewindUntilCleared()
        {
            NewGame();
            ItemData torch = GameData.Item("Torch");
            DynamicDataManager data = GameManager.instance._dynamicDataManager;
            Use("Checkpoint Stone");
            Use("Data Room Door", 3f);
            Use("Supply Crate");
            Host.Key(KeyCode.F2);
            // With a checkpoint set, F2 writes the checkpoint's state, not the live one. So the
            // quicksave shows the first scene and no Torch, although the hero has the Torch in the
            // Data Room.
            CrystalGameState quick = ReadState(Assert.Single(Directory.GetFiles(Autosaves, "QUICKSAVE - *.sav")));
            Assert.Equal(Scenes.FirstScene, quick.Parties[0].Leader.Scene);
            Assert.DoesNotContain(quick.Parties[0].Leader.Inventory, r => r.Guid == torch.Guid);

            Use("Joey Room Door", 3f);
            // The rewind loads the checkpoint, which puts the hero back in the first scene and
            // takes the Torch away.
            Use("Rewind Stone", 4f);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.False(data.HasItems(new[] { torch }, true));

            Use("Forget Stone");
            // Once the checkpoint is cleared, quicksaves go back to the live state: the Data Room
            // and the Torch.
            Assert.False(GameManager.instance._saveManager.HasCheckpointSave());
            Use("Data Room Door", 3f);
            Use("Supply Crate");
            Host.Key(KeyCode.F2);
            quick = ReadState(Assert.Single(Directory.GetFiles(Autosaves, "QUICKSAVE - *.sav")));
            Assert.Equal(Scenes.DataRoom, quick.Parties[0].Leader.Scene);
            Assert.Contains(quick.Parties[0].Leader.Inventory, r => r.Guid == torch.Guid);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C5_PauseMenuAudioOptionsSetTheVolumesAndAreReadBackAtTheNextStart()
        {
            NewGame();
            OpenFromPauseMenu("Options");
            Slider music = GameObject.Find("Music Volume").GetComponent<Slider>();
            // Sound On is a toggle. The first click mutes the AudioListener and disables the music
            // slider, and the second click turns the volume back to 1.
            Use("Sound On", 0f);
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(music.IsInteractable());
            Use("Sound On", 0f);
            Assert.Equal(1f, AudioListener.volume);
            Assert.True(Host.Set("Music Volume", "0.3"));
            Assert.True(Host.Set("Effects Volume", "0.9"));
            Assert.Equal(0.3f, GameManager.instance.MusicManager.ActiveSources[0].volume, 3);
            Kit.Get<UnityEngine.Audio.AudioMixer>(GameManager.instance.AudioSourceManager, "mixer").GetFloat("MasterVol", out float master);
            // The effects slider sets the mixer's MasterVol in decibels as 20 × log10(value). For
            // 0.9 that is about -0.915 dB.
            Assert.Equal(Mathf.Log10(0.9f) * 20f, master, 3);
            Use("Close Options", 0.5f);
            // The options are written to disk when the options screen closes, and the JSON text
            // keeps SoundOn next to MusicVolume.
            Assert.Contains("\"SoundOn\":true,\"MusicVolume\":0.3", File.ReadAllText(OptionsFile));

            // Restarting the host reads Options.json again. The music volume and both slider
            // positions must come back from the file.
            Host.Start();
            Assert.Equal(0.3f, GameManager.instance.MusicManager.ActiveSources[0].volume, 3);
            Use("Options", 0.5f);
            Assert.Equal(0.3f, GameObject.Find("Music Volume").GetComponent<Slider>().value, 3);
            Assert.Equal(0.9f, GameObject.Find("Effects Volume").GetComponent<Slider>().value, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C5_StartMenuAudioOptionsAreSavedOnCloseAndAppliedAtStart()
        {
            Host.Start();
            Use("Options", 0.5f);
            Assert.True(Host.Set("Music Volume", "0.2"));
            Use("Sound On", 0f);
            Assert.Equal(0f, AudioListener.volume);
            Use("Close Options", 0.5f);
            // Closing the options opened from the start menu returns to the start menu, where New
            // Game is shown again.
            Assert.NotNull(GameObject.Find("New Game"));
            Assert.Contains("\"SoundOn\":false,\"MusicVolume\":0.2", File.ReadAllText(OptionsFile));

            // The volume is forced back to 1 by hand before the restart, so a 0 after the start
            // can only come from the saved SoundOn:false.
            AudioListener.volume = 1f;
            Host.Start();
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0.2f, GameManager.instance.MusicManager.ActiveSources[0].volume, 3);
            Use("Options", 0.5f);
            Use("Sound On", 0f);
            Assert.Equal(1f, AudioListener.volume);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C6_ConfirmedVideoOptionsAreSavedAndAppliedAtTheNextStart()
        {
            Host.Start();
            Use("Options", 0.5f);
            Use("Video", 0f);
            Dropdown resolution = GameObject.Find("Resolution").GetComponent<Dropdown>();
            // The resolution list shows Screen.resolutions in reverse order, as width x height,
            // and starts on 1920x1080.
            Assert.Equal(Screen.resolutions.Reverse().Select(r => r.width + "x" + r.height), resolution.options.Select(o => o.text));
            Assert.Equal("1920x1080", resolution.captionText.text);
            Assert.True(Host.Set("Resolution", "1280x1024"));
            Use("Windowed Mode", 0f);
            Use("Vsync", 0f);
            Use("Close Options", 0.2f);
            Assert.NotNull(GameObject.Find("Confirm Video Changes"));
            // The new video settings take effect before they are confirmed: 1280x1024, windowed
            // and vsync off (vSyncCount 0).
            Assert.Equal((1280, 1024, false, 0), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.vSyncCount));
            Use("Keep Changes", 0.5f);
            Assert.Null(GameObject.Find("Start Menu Options"));
            Assert.Contains("\"VsyncOn\":false,\"altTitle\":false,\"WindowedMode\":true,\"ScreenWidth\":1280,\"ScreenHeight\":1024", File.ReadAllText(OptionsFile));

            // Puts the screen back to fullscreen 1920x1080 with vsync on, so only the saved
            // options can bring the chosen values back at the next start.
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.vSyncCount = 1;
            Host.Start();
            Assert.Equal((1280, 1024, false, 0), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.vSyncCount));
            // At 1280x1024 a 16:9 picture is 1280/(16/9) = 720 rows high. 720/1024 = 0.703125 of
            // the height, and the bars take (1 - 0.703125)/2 = 0.1484375 each.
            AssertViewport(0f, 0.1484375f, 1f, 0.703125f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C6_UnconfirmedVideoChangeRevertsAfterTenSecondsWhileTheGameIsPaused()
        {
            // Seeds the saved resolution that the revert should go back to.
            File.WriteAllText(OptionsFile, "{\"ScreenWidth\":1920,\"ScreenHeight\":1080}");
            NewGame();
            OpenFromPauseMenu("Options");
            Use("Video", 0f);
            Assert.True(Host.Set("Resolution", "1600x900"));
            // After 9.5 seconds the game is still paused (time scale 0), and the new resolution
            // and the confirm dialog are both still there.
            Use("Close Options", 9.5f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1600, Screen.width);
            Assert.NotNull(GameObject.Find("Video Confirm"));

            // At about 10.1 seconds the countdown has run out, although time scale is 0. The old
            // resolution is back, the dialog is gone and the dropdown shows 1920x1080 again.
            Host.Wait(0.6f);
            Assert.Equal(1920, Screen.width);
            Assert.Null(GameObject.Find("Video Confirm"));
            Assert.Equal("1920x1080", GameObject.Find("Resolution").GetComponent<Dropdown>().captionText.text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void C6_LetterboxingKeepsSixteenByNineOnWideAndTallScreens()
        {
            NewGame();
            Screen.SetResolution(2560, 1080, false);
            Host.Wait(0.1f);
            // At 2560x1080 a 16:9 picture is 1080 × 16/9 = 1920 wide. That is 0.75 of the width,
            // with 0.125 left on each side.
            AssertViewport(0.125f, 0f, 0.75f, 1f);
            Screen.SetResolution(1280, 1024, false);
            Host.Wait(0.1f);
            AssertViewport(0f, 0.1484375f, 1f, 0.703125f);
            // 1366x768 is only a hair wider than 16:9, and it is expected to fill the screen with
            // no bars.
            Screen.SetResolution(1366, 768, true);
            Host.Wait(0.1f);
            AssertViewport(0f, 0f, 1f, 1f);
            // Puts back the 1920x1080 fullscreen resolution that the other tests expect.
            Screen.SetResolution(1920, 1080, true);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
