// Jobs A2, A3, A5 (scene changes, arrival, exit) and M1-M6 (HUD states and theme, pause menu, header banners, chalkboard, screen VFX, debug menus) played through the hatch between Joey's room and Xefros's hive.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AdventureHost;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Plays the adventure through a host harness: each test starts from NewGame or ToHive, drives
    /// input with Host clicks, keys and timed waits (or single Engine steps), then checks scene
    /// loading, fades, spawn placement, HUD states and theme, pause rules, header banners, the
    /// chalkboard, screen effects and the debug menus through the shared singletons. The static
    /// properties and helpers re-read GameManager, SceneWrangler and SceneManager on every use, so
    /// they stay valid after a scene swap. The waits are timed against the fades and animations, so
    /// a shorter wait can catch a transition half done. Every test ends by requiring that the
    /// engine logged no exception. One test also writes a small PNG, built in memory with its own
    /// chunk and checksum code, into the data folder before the game starts.
    /// </summary>
    public class SceneFlowTests : HostTest
    {
        private static Hud Hud => GameManager.instance.Hud;
        private static SceneWrangler Wrangler => SceneWrangler.instance;
        private static Hero Hero => SceneManager.instance.CurrentHero;

        /// <summary>
        /// Shared start for hive tests: a fresh game, a click on the hatch, then 2.5 s, which
        /// covers the whole fade-out, swap and fade-in that the door test times, before requiring
        /// the hive to be the active scene.
        /// </summary>
        private static void ToHive()
        {
            NewGame();
            Assert.True(Host.Click("Hive Hatch"));
            Host.Wait(2.5f);
            Assert.Equal(Scenes.XefrosStart, Wrangler.ActiveScene);
        }

        /// <summary>
        /// Opens an object's verb menu and picks one entry; the 0.3 s pause gives the menu time to
        /// appear before the verb button is looked up by name.
        /// </summary>
        private static void ChooseVerb(string thing, string verb)
        {
            Assert.True(Host.Click(thing));
            Host.Wait(0.3f);
            Assert.True(Host.Click(verb));
        }

        /// <summary>
        /// Names of all loaded scenes in load order; tests compare it to two-element arrays, the
        /// persistent global module first and the one gameplay scene second.
        /// </summary>
        private static string[] Loaded => UnityEngine.SceneManagement.SceneManager.LoadedSceneNames.ToArray();

        /// <summary>
        /// Checks only animator layer 0, so an effect counts as playing when its base layer is in
        /// the named state.
        /// </summary>
        private static bool InState(GameObject go, string state) => go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        /// <summary>
        /// Reads header banner text line n by object name; GameObject.Find only sees active
        /// objects, so the banner line must be active when called.
        /// </summary>
        private static string Line(int n) => GameObject.Find("Banner Line " + n).GetComponent<Text>().text;

        private static string Slot(int n) => Host.Find("Chalkboard Slot " + n).GetComponent<Text>().text;

        /// <summary>
        /// True when any audio source under the audio manager is both playing and looping the named
        /// clip, which separates ambient loops from one-shot sounds.
        /// </summary>
        private static bool LoopPlaying(string clip) => GameManager.instance.AudioSourceManager.GetComponentsInChildren<AudioSource>().Any(a => a.isPlaying && a.loop && a.clip.name == clip);

        [Fact]
        public void A2_DoorFadesOutSwapsScenesAdditivelyThenFadesInWithMusicAndArrival()
        {
            NewGame();
            List<string> unloaded = new List<string>();
            List<string> loaded = new List<string>();
            // Subscribing before the click records each scene name the wrangler reports, so the
            // later asserts prove exactly one unload and one load.
            Wrangler.OnSceneUnload += unloaded.Add;
            Wrangler.OnSceneLoad += loaded.Add;

            Assert.True(Host.Click("Hive Hatch"));
            // At 0.25 s the screen is about half faded and the old scene is still loaded, so the
            // swap waits for the fade-out to finish.
            Host.Wait(0.25f);
            Assert.InRange(Wrangler.GetCurrentFadeAlpha(), 0.3f, 0.7f);
            Assert.True(Wrangler.IsSceneChangeInProgress());
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.FirstScene }, Loaded);
            // By 0.75 s the first scene has been unloaded while the screen is covered.
            Host.Wait(0.5f);
            Assert.Equal(new[] { Scenes.FirstScene }, unloaded);

            // At 2.75 s in total the hive is loaded and active, its music and arrival banner are
            // up and the fade is back at zero.
            Host.Wait(2f);
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.XefrosStart }, Loaded);
            Assert.Equal(Scenes.XefrosStart, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(Scenes.FirstScene, Wrangler.LastScene);
            Assert.Equal(new[] { Scenes.XefrosStart }, loaded);
            Assert.Equal("Hive Theme", Kit.Get<AudioClip>(GameManager.instance.MusicManager, "_currentClip").name);
            Assert.Equal(0f, Wrangler.GetCurrentFadeAlpha());
            Assert.False(Wrangler.IsSceneChangeInProgress());
            Assert.Equal("XEFROS'S HIVE", Line(1));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A2_ActiveSceneWithoutForceChangesNothingAndLeavesPauseAndQuickloadUsable()
        {
            ToHive();
            // F2 is pressed here so that the F9 press further down has something to work with.
            Host.Key(KeyCode.F2);

            // Asking for the scene that is already active, with no force flag, must start no
            // transition and leave LastScene pointing at the first scene.
            GameManager.instance.ChangeScene(Scenes.XefrosStart);
            Host.Wait(0.5f);
            Assert.False(Wrangler.IsSceneChangeInProgress());
            Assert.Equal(Scenes.FirstScene, Wrangler.LastScene);
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.XefrosStart }, Loaded);

            Host.Key(KeyCode.Escape);
            Assert.True(Hud.IsPauseMenuActive());
            Host.Key(KeyCode.Escape);
            Host.Wait(0.5f);
            Assert.False(Hud.IsPauseMenuActive());

            // After F9 and 3 s, LastScene changes to the hive itself while the loaded set stays
            // the same, so the hive was reloaded over itself.
            Host.Key(KeyCode.F9);
            Host.Wait(3f);
            Assert.Equal(Scenes.XefrosStart, Wrangler.LastScene);
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.XefrosStart }, Loaded);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A2_TriggerFadeRunsFadeOutFadeInAndWakeUpOverTheirDurations()
        {
            ToHive();
            PostProcess.BlinkEffect blink = GameManager.instance.MainCamera.GetComponent<PostProcess.BlinkEffect>();

            // Fade timeline from the click: about half dark at 0.5 s, fully dark at 1.2 s, half
            // clear at 2.0 s and clear at 2.8 s.
            Assert.True(Host.Click("Recuperacoon"));
            Host.Wait(0.5f);
            Assert.InRange(Wrangler.GetCurrentFadeAlpha(), 0.4f, 0.6f);
            Host.Wait(0.7f);
            Assert.Equal(1f, Wrangler.GetCurrentFadeAlpha());
            Host.Wait(0.8f);
            Assert.InRange(Wrangler.GetCurrentFadeAlpha(), 0.4f, 0.6f);
            Host.Wait(0.8f);
            Assert.Equal(0f, Wrangler.GetCurrentFadeAlpha());
            // The wake-up blink starts only after the fade-in: still open at 2.8 s, closing by 3.1
            // s, with the fade still counted as running until the blink is over by 5.1 s.
            Assert.Equal(0f, blink.Closed);
            Host.Wait(0.3f);
            Assert.True(blink.Closed > 0f);
            Assert.True(Wrangler.IsFadeInProgress());
            Host.Wait(2f);
            Assert.False(Wrangler.IsFadeInProgress());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A3_ArrivalPutsThePartyAtTheSpawnPointForTheLastSceneWithTintHudAmbientOrthoAndCamera()
        {
            ToHive();

            // Coming from the first scene places the hero at (5, -3) facing left and counts one
            // hive visit.
            Assert.Equal(new Vector3(5f, -3f, 0f), Hero.transform.position);
            Assert.Equal(Facing.Left, Hero.GetFacing());
            Assert.Equal(1, SceneFlowData.HiveVisits.GetValue());
            Assert.Equal("Xefros(Clone)", Assert.Single(SceneManager.instance.OtherParties).Leader.name);
            Assert.Equal(Color.white, Hero.SpriteTransform.GetComponent<SpriteRenderer>().color);
            Assert.Equal(1, Hud.CurrentSpriteSetting);
            Assert.True(LoopPlaying("Hive Hum"));
            Assert.Equal(4.5f, GameManager.instance.MainCamera.orthographicSize);
            Assert.True(FollowCamera.Instance.enabled);
            Assert.Same(Hero, FollowCamera.Instance._hero);

            // Clicking the lights changes the hero's tint from white to a pale blue within 0.2 s,
            // so the scene tint can change after arrival.
            Assert.True(Host.Click("Hive Lights"));
            Host.Wait(0.2f);
            Assert.Equal(new Color(0.7f, 0.8f, 1f), Hero.SpriteTransform.GetComponent<SpriteRenderer>().color);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A3_SpawnPointIsChosenByLastSceneLoaderOrSavedPosition()
        {
            NewGame();
            // Loading through the scene-load module uses the loader's spawn at (0, -4) and skips
            // the arrival counter, so HiveVisits stays 0.
            GameManager.instance.ChangeScene(Scenes.SceneLoadModule);
            Host.Wait(1f);
            Assert.True(Host.Click("Load Xefros Start"));
            Host.Wait(1f);
            Assert.Equal(new Vector3(0f, -4f, 0f), Hero.transform.position);
            Assert.Equal(Facing.Right, Hero.GetFacing());
            Assert.Equal(0, SceneFlowData.HiveVisits.GetValue());

            GameManager.instance.ChangeScene(Scenes.SceneLoadModule);
            Host.Wait(1f);
            // The same position (0, -4) comes back facing left for Joey's room, so facing is set
            // per target scene.
            Assert.True(Host.Click("Load 101 Joey Start"));
            Host.Wait(1f);
            Assert.Equal(new Vector3(0f, -4f, 0f), Hero.transform.position);
            Assert.Equal(Facing.Left, Hero.GetFacing());

            // A real door trip afterwards still uses the last-scene spawn at (5, -3) and raises
            // the visit count to 1.
            Assert.True(Host.Click("Hive Hatch"));
            Host.Wait(2.5f);
            Assert.Equal(new Vector3(5f, -3f, 0f), Hero.transform.position);
            Assert.Equal(1, SceneFlowData.HiveVisits.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A5_MainMenuFadesBackToTheStartMenuWithCleanupAndANewGameRuns()
        {
            ToHive();
            Host.Key(KeyCode.Escape);
            Assert.True(Host.Click("Main Menu"));
            // Leaving from the pause menu restores time at once, since the fade needs time
            // running.
            Assert.Equal(1f, Time.timeScale);
            Host.Wait(0.3f);
            Assert.True(Wrangler.GetCurrentFadeAlpha() > 0f);
            bool startState = false;
            // The Start HUD state may last only a few frames, so 60 single frames are stepped and
            // the flag is ORed so that any one hit counts.
            for (int frame = 0; frame < 60; frame++)
            {
                Engine.Step();
                startState |= Hud.State == HudState.Start;
            }
            Assert.True(startState);

            Host.Wait(1f);
            // After the return the start menu sits beside the global module, the HUD is inactive
            // and the hive's ambient loop has stopped.
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.StartMenu }, Loaded);
            Assert.False(Hud.gameObject.activeSelf);
            Assert.False(LoopPlaying("Hive Hum"));
            Assert.False(Wrangler.IsSceneChangeInProgress());
            Assert.Empty(Engine.Exceptions);

            // The New Game, then Decline path must work again after the cleanup and bring the HUD
            // back in the first scene.
            Assert.True(Host.Click("New Game"));
            Host.Wait(0.5f);
            Assert.True(Host.Click("Decline"));
            Host.Wait(3f);
            Assert.Equal(Scenes.FirstScene, Wrangler.ActiveScene);
            Assert.True(Hud.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A5_UnsavedProgressAsksFirstAndQuitGameQuits()
        {
            ToHive();
            // Marking the state unsaved makes both exits ask through the verify dialog first.
            GameManager.instance._saveManager.GameStateSaved = false;
            GameObject dialog = Kit.Get<ExitVerifyDialog>(Hud, "_exitVerifyDialog").gameObject;

            Host.Key(KeyCode.Escape);
            Assert.True(Host.Click("Main Menu"));
            Assert.True(dialog.activeSelf);
            // Time is frozen while the dialog waits for an answer.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Host.Click("Don't Exit"));
            Host.Wait(0.5f);
            Assert.False(dialog.activeSelf);
            Assert.Equal(Scenes.XefrosStart, Wrangler.ActiveScene);

            Assert.True(Host.Click("Quit Game"));
            Assert.True(dialog.activeSelf);
            Assert.True(Host.Click("Exit Anyway"));
            // Quit only records the request; the scene stays loaded.
            Assert.True(Application.IsQuitRequested);
            Assert.Equal(Scenes.XefrosStart, Wrangler.ActiveScene);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M1_HudThemeReachesEverySwapperAlsoAfterATripToTheStartMenu()
        {
            NewGame();
            Transform hud = Hud.transform;
            // Hint position is taken before any theme change; the hive theme shifts it up by 40
            // units.
            Vector3 hint = GameObject.Find("Hint").transform.position;
            // Opening and closing each pause dialog, and then a round trip to the start menu, runs
            // before the theme switch, so the swappers must still answer after those dialogs and
            // after the HUD was turned off and on again.
            foreach (string dialog in new[] { "Options", "Load Game", "Save Game" })
            {
                Host.Key(KeyCode.Escape);
                Assert.True(Host.Click(dialog));
                Host.Key(KeyCode.Escape);
                Host.Wait(0.5f);
            }
            Host.Key(KeyCode.Escape);
            Assert.True(Host.Click("Main Menu"));
            Host.Wait(2f);
            Assert.False(Hud.gameObject.activeSelf);
            Assert.True(Host.Click("New Game"));
            Host.Wait(0.5f);
            Assert.True(Host.Click("Decline"));
            Host.Wait(3f);

            Assert.True(Host.Click("Hive Hatch"));
            Host.Wait(2.5f);
            Assert.True(Host.Click("Hive Sign"));
            Host.Wait(0.2f);
            // Reading the sign and confirming with Return goes first, so the theme is checked
            // after a message has come and gone.
            Host.Key(KeyCode.Return);
            Assert.Equal(1, Hud.CurrentSpriteSetting);
            Assert.Equal(1, GameObject.Find("Hero Portraits").GetComponent<Animator>().GetInteger("HUD"));
            // Inactive children are searched as well, so closed dialogs must be themed too, for
            // every colour state of the button.
            ColorBlock close = hud.GetComponentsInChildren<Button>(true).Single(b => b.name == "Close Options").colors;
            Assert.Equal(new[] { Color.green, Color.green, Color.green, Color.green }, new[] { close.normalColor, close.highlightedColor, close.pressedColor, close.disabledColor });
            Assert.Equal(new Color(0.6f, 1f, 0.6f), hud.GetComponentsInChildren<Image>(true).Single(i => i.name == "Message Box").color);
            Assert.Equal("Alternia Inventory Background", GameObject.Find("Inventory Background").GetComponent<Image>().sprite.name);
            Button menu = GameObject.Find("Menu").GetComponent<Button>();
            Assert.Equal("Alternia Menu Button", menu.GetComponent<Image>().sprite.name);
            Assert.Equal("Alternia Menu Button Lit", menu.spriteState.highlightedSprite.name);
            // Every scroll swapper, active or not, must show the theme colour in both its normal
            // and its pressed state.
            Assert.All(hud.GetComponentsInChildren<HUDScrollColorSwapper>(true), s => Assert.Equal(new[] { Color.green, Color.green }, new[] { s.GetComponent<Scrollbar>().colors.normalColor, s.GetComponent<Scrollbar>().colors.pressedColor }));
            Assert.Equal(hint + new Vector3(0f, 40f, 0f), GameObject.Find("Hint").transform.position);
            // Only the hive's portrait frame may be active; the Earth frame must be hidden.
            Assert.True(GameObject.Find("Alternia Portrait Frame") != null && GameObject.Find("Earth Portrait Frame") == null);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M1_ADestroyedTransformSwapperNoLongerFollowsTheTheme()
        {
            NewGame();
            // Builds a throwaway HUD child with a transform swapper whose second entry is a
            // 40-unit lift for sprite setting 1.
            GameObject badge = Kit.Ui("Badge", Hud.transform, false);
            Kit.Add<HUDTransformSwapper>(badge, "transformAdjustments", new[] { Vector3.zero, new Vector3(0f, 40f, 0f) });
            badge.SetActive(true);
            // Object.Destroy takes effect at the end of the frame, so the short wait lets the
            // destruction finish before the position is read.
            Object.Destroy(badge);
            Host.Wait(0.1f);
            Vector3 at = badge.transform.position;

            // Applying the theme with setting 1 must neither move the destroyed badge nor throw.
            Hud.UpdateHUD(1);

            Assert.Equal(at, badge.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M1_StatesMoveTheShieldsAndUnpauseTheHeroAndTheHudShowsHidesAndToggles()
        {
            ToHive();
            GameObject catcher = Kit.Get<ClickCatcher>(Hud, "_clickCatcher").gameObject;
            Image shield = Kit.Get<Image>(Hud, "_modalShield");
            GameObject fixtures = Hud.transform.Find("Fixtures").gameObject;

            // The verb menu turns the click catcher on; a click on the catcher cancels back to
            // Explore and turns it off again.
            Assert.True(Host.Click("Strobe Lamp"));
            Host.Wait(0.3f);
            Assert.Equal(HudState.SceneVerbMenu, Hud.State);
            Assert.True(catcher.activeSelf);
            Assert.True(Host.Click("Click Catcher"));
            Host.Wait(0.3f);
            Assert.Equal(HudState.Explore, Hud.State);
            Assert.False(catcher.activeSelf);

            // A name-entry dialog moves to the Dialog state behind a modal shield at 0.7 alpha.
            Hud.ShowNameEntryDialog(SceneFlowData.HiveVisits, GameData.Named("Lusus"), "Name", "Name the lusus", "Pounce");
            Host.Wait(0.5f);
            Assert.Equal(HudState.Dialog, Hud.State);
            Assert.True(shield.gameObject.activeSelf);
            Assert.Equal(0.7f, shield.color.a, 2);
            // The hero is frozen on purpose so that the check below shows that closing the dialog
            // with Escape frees movement again.
            SceneManager.instance.FreezeHero();
            Host.Key(KeyCode.Escape);
            Assert.Equal(HudState.Explore, Hud.State);
            Assert.True(Hero.CanMove);
            // The shield fades out after the state change, so it is gone only after the 0.5 s
            // wait.
            Host.Wait(0.5f);
            Assert.False(shield.gameObject.activeSelf);

            // Clicking the window hides the HUD fixtures; Show UI brings them back, and ToggleHUD
            // flips them each time it is called.
            Assert.True(Host.Click("Hive Window"));
            Host.Wait(0.2f);
            Assert.False(fixtures.activeSelf);
            Assert.True(Hud.IsHidden);
            Assert.True(Host.Click("Show UI"));
            Assert.True(fixtures.activeSelf);
            Assert.False(Hud.IsHidden);
            Hud.ToggleHUD();
            Assert.False(fixtures.activeSelf);
            Hud.ToggleHUD();
            Assert.True(fixtures.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M2_EscPausesAndClosesDialogsOrTheMenuRestoringTime()
        {
            NewGame();
            // Escape toggles the pause menu and time together: scale 0 while open, back to 1 after
            // closing.
            Host.Key(KeyCode.Escape);
            Assert.True(Hud.IsPauseMenuActive());
            Assert.Equal(0f, Time.timeScale);
            Host.Key(KeyCode.Escape);
            Host.Wait(0.5f);
            Assert.False(Hud.IsPauseMenuActive());
            Assert.Equal(1f, Time.timeScale);

            foreach (string dialog in new[] { "Options", "Load Game", "Save Game" })
            {
                Host.Key(KeyCode.Escape);
                Assert.True(Host.Click(dialog));
                // Options uses its own dialog name; the other two add " Dialog" to the button
                // text.
                GameObject shown = Host.Find(dialog == "Options" ? "Options Dialog" : dialog + " Dialog");
                Assert.True(shown.activeSelf);
                // One Escape from an open dialog closes both the dialog and the pause menu.
                Host.Key(KeyCode.Escape);
                Host.Wait(0.5f);
                Assert.False(shown.activeSelf);
                Assert.False(Hud.IsPauseMenuActive());
                Assert.Equal(1f, Time.timeScale);
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M2_EscPausesOnlyWhenAllowed()
        {
            NewGame();
            // Each block sets up one state that must block pausing, checks that Escape is ignored,
            // then waits for the state to end before the next one.
            ChooseVerb("Window", "LOOK CLOSER");
            Host.Wait(2f);
            Assert.True(SceneManager.instance.isZoomed);
            Host.Key(KeyCode.Escape);
            Assert.False(Hud.IsPauseMenuActive());
            Host.Wait(2f);
            Assert.False(SceneManager.instance.isZoomed);

            Assert.True(Host.Click("Hive Hatch"));
            Host.Wait(0.3f);
            Assert.True(Wrangler.IsSceneChangeInProgress());
            Host.Key(KeyCode.Escape);
            Assert.False(Hud.IsPauseMenuActive());
            // The 2 s finishes the hatch swap into the hive before the fade case.
            Host.Wait(2f);

            Assert.True(Host.Click("Recuperacoon"));
            Host.Wait(0.5f);
            Host.Key(KeyCode.Escape);
            Assert.False(Hud.IsPauseMenuActive());
            // The 5 s covers the whole fade-and-blink sequence, which the fade test times as
            // ending by 5.1 s.
            Host.Wait(5f);

            // A 1 s action pause also blocks Escape; the 1.5 s wait outlasts it.
            GameManager.instance.PauseAllHeroeActions(1f);
            Host.Key(KeyCode.Escape);
            Assert.False(Hud.IsPauseMenuActive());
            Host.Wait(1.5f);

            Assert.True(Host.Click("Strobe Lamp"));
            Host.Wait(0.3f);
            Host.Key(KeyCode.Escape);
            Assert.False(Hud.IsPauseMenuActive());
            // AllowPauseAnytime overrides the verb-menu block, and the pause then freezes time.
            SceneManager.instance.AllowPauseAnytime = true;
            Host.Key(KeyCode.Escape);
            Assert.True(Hud.IsPauseMenuActive());
            Assert.Equal(0f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M3_HeaderShowsQueuedMessagesInTurnWithTheirExitAnimThenCallsBackItsAnimator()
        {
            ToHive();
            GameObject banner = GameObject.Find("HeaderMessage");
            GameObject horn = GameObject.Find("Announcer Horn");
            // The 2 s wait lets the arrival banner clear, so the horn's messages start on an empty
            // header.
            Host.Wait(2f);
            Assert.Equal("", Line(1));

            Assert.True(Host.Click("Announcer Horn"));
            Host.Wait(0.3f);
            Assert.True(InState(horn, "Announcing"));
            Assert.Equal("HEAR YE", Line(1));
            Assert.Equal("", Line(2));
            Assert.True(InState(banner, "Shown"));
            // At 1.2 s the banner runs the large exit-right animation while still showing the
            // first message.
            Host.Wait(0.9f);
            Assert.True(InState(banner, HeaderAnimType.Large_ExitRight.ToString()));
            Assert.Equal("HEAR YE", Line(1));
            // At 1.8 s the next queued message has replaced it with two lines; the horn stays in
            // Announcing until the queue is empty.
            Host.Wait(0.6f);
            Assert.Equal("THE HIVE IS OPEN", Line(1));
            Assert.Equal("all welcome", Line(2));
            Assert.True(InState(horn, "Announcing"));
            // At 3.4 s the header is empty and the horn has been moved to Announced, the callback
            // made once every message is done.
            Host.Wait(1.6f);
            Assert.Equal("", Line(1));
            Assert.True(InState(horn, "Announced"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M4_ChalkboardShowsHeldEvidenceInRememberedSlotsAndAccuseRunsItsOutcome()
        {
            ToHive();
            GameObject board = Hud._chalkboardManager.gameObject;
            GameObject accuse = Hud.transform.GetComponentsInChildren<Button>(true).Single(b => b.name == "Accuse").gameObject;

            // Clicking the clock first puts it in hand, so it is the held evidence when the easel
            // opens.
            Assert.True(Host.Click("Broken Clock"));
            Host.Wait(0.2f);
            Assert.True(Host.Click("Chalkboard Easel"));
            Host.Wait(0.2f);
            Assert.True(board.activeSelf);
            Assert.Equal(new[] { "Broken Clock", "", "" }, new[] { Slot(1), Slot(2), Slot(3) });
            // The board stores a value per slot; here the first slot reads 2 after the first
            // opening.
            Assert.Equal(2, SceneFlowData.EvidenceSlots[0].GetValue());
            // Accuse stays hidden with one piece of evidence on the board.
            Assert.False(accuse.activeSelf);
            Assert.True(Host.Click("Close Chalkboard"));
            Assert.False(board.activeSelf);

            Assert.True(Host.Click("Muddy Boots"));
            Host.Wait(0.2f);
            Assert.True(Host.Click("Chalkboard Easel"));
            Host.Wait(0.2f);
            // The clock keeps slot 1 and the boots take slot 2; the second slot entry reads 0 and
            // Accuse appears.
            Assert.Equal(new[] { "Broken Clock", "Muddy Boots", "" }, new[] { Slot(1), Slot(2), Slot(3) });
            Assert.Equal(0, SceneFlowData.EvidenceSlots[1].GetValue());
            Assert.True(accuse.activeSelf);

            // Accusing closes the board, sets the LususAccused counter to 1 and shows the outcome
            // message.
            Assert.True(Host.Click("Accuse"));
            Host.Wait(0.2f);
            Assert.False(board.activeSelf);
            Assert.Equal(1, SceneFlowData.LususAccused.GetValue());
            Assert.StartsWith("The lusus did it!", GameObject.Find("Message").GetComponent<TMP_Text>().text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M5_ScreenVfxPlaysEachEffectFromLineVfxAndDirectly()
        {
            ToHive();
            (string thing, string verb, string vfx)[] plays =
            {
                ("Strobe Lamp", "FLASH", "White Flash"), ("Strobe Lamp", "FLICKER", "Minor Flash"), ("Strobe Lamp", "LONG FLASH", "Long Flash"),
                ("Megaphone", "HOLD IT", "Hold It"), ("Megaphone", "TAKE THAT", "Take That"), ("Megaphone", "OBJECTION", "Objection")
            };
            // Each tuple names the object to click, the verb that plays an effect and the effect
            // object, which must be in Play after 0.1 s and back in Idle 1 s later.
            foreach ((string thing, string verb, string vfx) in plays)
            {
                ChooseVerb(thing, verb);
                Host.Wait(0.1f);
                Assert.True(InState(GameObject.Find(vfx), "Play"), vfx);
                Host.Wait(1f);
                Assert.True(InState(GameObject.Find(vfx), "Idle"), vfx);
            }

            // Calling the major flash directly must also play the White Flash object, with no verb
            // line in between.
            Hud.ScreenVFX.TriggerMajorFlashVFX();
            Host.Wait(0.1f);
            Assert.True(InState(GameObject.Find("White Flash"), "Play"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M6_DebugCameraMenuSetsOrthoMovesTheUnlockedCameraLoadsTheBackgroundAndStartsADebugNewGame()
        {
            // The override file is written before the game starts, into the Data folder under the
            // test's data path.
            Directory.CreateDirectory(Path.Combine(DataPath, "Data"));
            File.WriteAllBytes(Path.Combine(DataPath, "Data", "BGOverride.png"), Png(8, 6));
            ToHive();
            Host.Key(KeyCode.F10);
            Host.Wait(0.1f);
            // The F10 menu's size field shows the current 4.5 orthographic size as text.
            Assert.Equal("4.5", Host.Find("Camera Size").GetComponent<InputField>().text);

            Assert.True(Host.Set("Camera Size Slider", "6"));
            Assert.Equal(6f, GameManager.instance.MainCamera.orthographicSize);
            Assert.True(Host.Click("Unlock Camera"));
            Vector3 camera = GameManager.instance.MainCamera.transform.position;
            // With the camera unlocked, Up moves it by 10/60 units, about 0.167, checked to three
            // decimals.
            Host.Key(KeyCode.UpArrow);
            Host.Wait(0.5f);
            Assert.Equal(camera.y + 10f / 60f, GameManager.instance.MainCamera.transform.position.y, 3);

            // The loaded background must keep the written file's 8 by 6 pixel size.
            Assert.True(Host.Click("Load BG Override"));
            Sprite background = GameObject.FindGameObjectWithTag("MainBackgroundImage").GetComponent<SpriteRenderer>().sprite;
            Assert.Equal(new Vector2(8f, 6f), new Vector2(background.texture.width, background.texture.height));

            // Debug New Game lands in the scene-load module with the visit counter reset to 0.
            Assert.True(Host.Click("Debug New Game"));
            Host.Wait(2f);
            Assert.Equal(new[] { Scenes.GlobalModule, Scenes.SceneLoadModule }, Loaded);
            Assert.Equal(0, SceneFlowData.HiveVisits.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M6_DebugSearchMenuListsMatchesAndAppliesCountersScenesItemsAndAbilities()
        {
            ToHive();
            Host.Key(KeyCode.F11);
            Assert.Equal(HudState.Debug, Hud.State);
            // The search "evidence muddy" matches a single counter, so only option 1 has a label.
            Assert.True(Host.Type("evidence muddy"));
            Assert.Equal("Counter : Evidence Muddy Boots: 0", OptionLabel(1));
            Assert.Equal("", OptionLabel(2));
            // Each click on a counter entry raises it by one and refreshes the label: 0 becomes 1,
            // and the second click brings the stored value back to 0.
            Assert.True(Host.Click("Debug Option 1"));
            Assert.Equal("Counter : Evidence Muddy Boots: 1", OptionLabel(1));
            Assert.True(Host.Click("Debug Option 1"));
            Assert.Equal(0, SceneFlowData.Evidence[0].GetValue());

            Reopen("psiioniics");
            Assert.Equal("Ability : Psiioniics", OptionLabel(1));
            Assert.True(Host.Click("Debug Option 1"));
            // Choosing an ability adds it to the current party leader's abilities.
            Assert.Contains(GameData.Ability("Psiioniics"), GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Abilities);
            Reopen("keepsake");
            Assert.Equal("Item : Ep1 Keepsake", OptionLabel(1));

            Reopen("hallway");
            Assert.Equal("Scene : 102 Hive Hallway", OptionLabel(1));
            // Choosing a scene entry starts a scene change; after 2 s the hallway is active, and
            // F11 then closes the menu back to Explore.
            Assert.True(Host.Click("Debug Option 1"));
            Host.Wait(2f);
            Assert.Equal(Scenes.HiveHallway, Wrangler.ActiveScene);
            Host.Key(KeyCode.F11);
            Assert.Equal(HudState.Explore, Hud.State);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Label text of debug option n; an option with no match shows an empty string.
        /// </summary>
        private static string OptionLabel(int n) => Host.Find("Debug Option " + n + " Label").GetComponent<Text>().text;

        // Closes and opens the debug search menu (it clears and selects its field) and types the search.
        private static void Reopen(string search)
        {
            Host.Key(KeyCode.F11);
            Host.Key(KeyCode.F11);
            Assert.True(Host.Type(search));
        }

        // An 8-bit RGB PNG of one colour.
        private static byte[] Png(int width, int height)
        {
            // Each scanline is one filter byte plus three bytes per pixel; for 8 by 6 that is 6
            // rows of 25, or 150 bytes.
            byte[] raw = new byte[height * (width * 3 + 1)];
            for (int i = 0; i < raw.Length; i++)
            {
                // The first byte of each row (i mod 25 == 0 for width 8) is filter 0; every colour
                // byte is 200, giving one flat grey.
                raw[i] = i % (width * 3 + 1) == 0 ? (byte)0 : (byte)200;
            }
            MemoryStream packed = new MemoryStream();
            // leaveOpen is true so that disposing the zlib stream, which writes out the end of the
            // compressed data, leaves packed readable afterwards.
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // Width and height fill only the low byte of their 4-byte big-endian fields, so both
            // must be below 256; the 8 and 2 after them set 8-bit depth and RGB colour.
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", packed.ToArray());
            // The image ends with an empty IEND chunk after the single data chunk.
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            // The checksum covers the 4-byte type name followed by the data, so both are joined
            // first.
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            // Bitwise CRC-32 as PNG uses: start from all ones; each bit shifts right and XORs in
            // the reversed polynomial when the dropped bit was 1, since -(crc & 1) is either all
            // ones or zero.
            uint crc = 0xffffffff;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xedb88320 & (uint)-(int)(crc & 1));
                }
            }
            // The length is that of the data alone, written big-endian, and does not count the
            // type or the checksum.
            png.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            png.Write(body);
            // The register is inverted at the end, then written big-endian after the body.
            crc = ~crc;
            png.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }
}
