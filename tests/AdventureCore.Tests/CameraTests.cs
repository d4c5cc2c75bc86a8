// Jobs H1-H5 (follow camera, close-up zoom, popup zoom, trial zoom, camera effects) played through the host's first scene and its "Camera Courtroom".
using System.Collections;
using AdventureHost;
using PostProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Drives the host game through clicks, key presses and timed waits, and checks the main
    /// camera, the close-up camera, blur and the HUD after each step. Every test starts with
    /// NewGame and ends by asserting that Engine.Exceptions is empty. AssertAt compares a camera's
    /// x, y and orthographic size to two decimal places. Many expected x values are written as a
    /// stop plus size * 16 / 9, which is the half-width of an orthographic view at a 16:9 aspect.
    /// The waits set the moment each check is taken, so shortening one can catch a pan, zoom or
    /// blur part-way through.
    /// </summary>
    public class CameraTests : HostTest
    {
        private static Camera Main
        {
            get { return GameManager.instance.MainCamera; }
        }

        private static ZoomCamera Closeup
        {
            get { return GameManager.instance.CloseupCamera; }
        }

        /// <summary>
        /// Precision 2 rounds both values to two decimals before comparing, so float drift in a
        /// tween still passes. The z position is not checked.
        /// </summary>
        private static void AssertAt(Camera camera, float x, float y, float size)
        {
            Assert.Equal(x, camera.transform.position.x, 2);
            Assert.Equal(y, camera.transform.position.y, 2);
            Assert.Equal(size, camera.orthographicSize, 2);
        }

        /// <summary>
        /// Transform.Find returns null for an absent child, so a HUD without a "Fixtures" child
        /// fails here with a NullReferenceException instead of returning false.
        /// </summary>
        private static bool HudFixturesShown
        {
            get { return GameManager.instance.Hud.transform.Find("Fixtures").gameObject.activeSelf; }
        }

        [Fact]
        public void H1_CameraFollowsWithinOverrideStopsPansAndZoomsForConversation()
        {
            NewGame();
            Hero hero = AdventureCore.SceneManager.instance.CurrentHero;
            // At size 5.4 the view is 5.4 high either side of centre and 9.6 wide either side (5.4
            // * 16 / 9).
            AssertAt(Main, 0f, 0f, 5.4f);

            Host.Click("Wide View Sign");
            Host.Click("East Window");
            Host.Wait(0.1f);
            // The hero stands at x 14, but the camera stops at 19.2 - 9.6 = 9.6, so the right edge
            // of the view sits on 19.2 and the camera does not centre on the hero.
            Assert.Equal(14f, hero.transform.position.x);
            AssertAt(Main, 19.2f - 9.6f, 0f, 5.4f);

            Host.Click("Brass Telescope");
            Host.Wait(1.1f);
            // After 1.1 s the telescope pan has reached (6, 2.4) at size 3. The null _hero shows
            // the camera has let go of the hero while the pan holds.
            AssertAt(Main, 6f, 3f - 0.6f, 3f);
            Assert.Null(FollowCamera.Instance._hero);
            // Waiting another 3.6 s lets the pan hold and return. After that the same hero is
            // attached again and the view clamps back to x 9.6.
            Host.Wait(2.3f + 1.3f);
            Assert.Same(hero, FollowCamera.Instance._hero);
            AssertAt(Main, 9.6f, 0f, 5.4f);

            Host.Click("Plain View Sign");
            Host.Wait(0.1f);
            AssertAt(Main, 0f, 0f, 5.4f);

            Host.Click("West Window");
            Host.Click("Zoom Lens");
            Host.Click("Old Radio");
            Host.Wait(0.4f);
            // At 0.4 s the zoom is under way, so the size lies strictly between 5.4 and 3.
            Assert.InRange(Main.orthographicSize, 3.1f, 5.3f);
            Host.Wait(1.9f);
            // Worked value: -9.6 + 3 * 16 / 9 ≈ -4.27, the left stop plus the half-width at size
            // 3.
            AssertAt(Main, -9.6f + 3f * 16f / 9f, 0f, 3f);
            Host.Key(KeyCode.Return);
            Host.Wait(1f);
            Assert.Contains("Is this thing on?", Host.Screen());
            Host.Key(KeyCode.Return);
            Host.Wait(1.2f);
            Assert.Equal(HudState.Explore, GameManager.instance.Hud.State);
            // After the conversation the view settles at size 4.2: x = -9.6 + 7.47 ≈ -2.13 and y =
            // -2 + 2.1 = 0.1.
            AssertAt(Main, -9.6f + 4.2f * 16f / 9f, -2f + 2.1f, 4.2f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H1_StopsClampBySizeAndSnapIsImmediate()
        {
            NewGame();
            FollowCamera follow = FollowCamera.Instance;
            Host.Click("Magnifier");
            Host.Click("West Window");
            Host.Wait(0.1f);
            // At size 4.5 the stop gives x = -9.6 + 8 = -1.6 and y = -2 + 2.25 = 0.25.
            AssertAt(Main, -9.6f + 4.5f * 16f / 9f, -2f + 2.25f, 4.5f);

            AdventureCore.SceneManager.instance.SetOverrideCameraExtents(GameObject.Find("Camera Wide Extents").GetComponent<CameraExtents>());
            // SnapToHero moves the camera at once under the wider extents. The check runs with no
            // wait, so x is already -19.2 + 8 = -11.2.
            follow.SnapToHero();
            AssertAt(Main, -19.2f + 4.5f * 16f / 9f, -2f + 2.25f, 4.5f);

            AdventureCore.SceneManager.instance.ClearOverrideExtents();
            Host.Click("Plain Glass");
            Host.Wait(0.1f);
            AssertAt(Main, 0f, 0f, 5.4f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H1_PanToMissingTargetReleasesCameraUntilHeroPanReattaches()
        {
            NewGame();
            Host.Click("Wide View Sign");
            Host.Wait(0.1f);
            // Under the wide view sign with the hero at the start, the camera rests at x -2.
            AssertAt(Main, -2f, 0f, 5.4f);

            Host.Click("Broken Telescope");
            Host.Wait(0.3f);
            // Panning to a telescope whose target does not resolve still drops the hero. The
            // camera stays at the origin and does not move toward any target.
            Assert.Null(FollowCamera.Instance._hero);
            AssertAt(Main, 0f, 0f, 5.4f);
            Host.Wait(1f);
            // One second later the hero is attached again and the view returns to x -2.
            Assert.Same(AdventureCore.SceneManager.instance.CurrentHero, FollowCamera.Instance._hero);
            AssertAt(Main, -2f, 0f, 5.4f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H1_PanDuringAZoomStillFollowsTheHeroAfterReattaching()
        {
            NewGame();
            Host.Click("Wide View Sign");
            Host.Wait(0.1f);
            // Starts a zoom to size 4 over one second. The telescope pan below then begins 0.2 s
            // into it, so the pan and the zoom overlap.
            FollowCamera.Instance.ZoomCamera(4f, 1f, Vector3.zero);
            Host.Wait(0.2f);
            Host.Click("Brass Telescope");
            Host.Wait(4.8f);
            // After 4.8 s the pan has finished and the camera follows the hero again.
            Assert.Same(AdventureCore.SceneManager.instance.CurrentHero, FollowCamera.Instance._hero);

            Host.Click("East Window");
            Host.Wait(0.1f);
            // The hero walks east and the camera clamps at x 9.6, as it does when no zoom has
            // overlapped the pan.
            AssertAt(Main, 9.6f, 0f, 5.4f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H1_ShakeWaitsForItsDelayLastsItsLengthAndNeedsTheCameraOn()
        {
            NewGame();
            Host.Click("Rumble Machine");
            Host.Wait(0.4f);
            // 0.4 s after the click the shake's delay has not yet run out, so the camera still
            // sits exactly at rest.
            AssertAt(Main, 0f, 0f, 5.4f);
            bool shook = false;
            // Thirty single frames are enough to see any nonzero offset. The camera counts as
            // shaken if at least one frame leaves it off the origin.
            for (int i = 0; i < 30; i++)
            {
                Engine.Step();
                shook |= Main.transform.position.x != 0f || Main.transform.position.y != 0f;
            }
            Assert.True(shook);
            Host.Wait(1f);
            AssertAt(Main, 0f, 0f, 5.4f);

            // A shake asked for while the camera is turned off is expected to leave no motion,
            // even after TurnOn and a 0.3 s wait.
            FollowCamera.Instance.TurnOff();
            FollowCamera.Instance.ScreenShake(0.3f, 1f);
            FollowCamera.Instance.TurnOn();
            Host.Wait(0.3f);
            AssertAt(Main, 0f, 0f, 5.4f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H2_CloseupZoomsInWithBlurAndBackButtonZoomsOut()
        {
            NewGame();
            GameObject environment = Kit.Get<GameObject>(AdventureCore.SceneManager.instance, "_environmentRoot");

            Assert.True(Host.Click("Writing Desk"));
            Host.Wait(0.05f);
            // At 0.05 s the main camera's blur is part-way up its ramp, so the value lies strictly
            // between 0.1 and 0.9.
            Assert.InRange(Main.GetComponent<Blur>().BlurAmount, 0.1f, 0.9f);
            Host.Wait(0.3f);
            // Once zoomed, the main camera, its raycaster and the scene's environment root are all
            // switched off. The close-up camera shows (40, 0) at size 2 with no blur.
            Assert.True(AdventureCore.SceneManager.instance.isZoomed);
            Assert.False(HudFixturesShown);
            Assert.True(Closeup.gameObject.activeSelf);
            AssertAt(Closeup.TargetCamera, 40f, 0f, 2f);
            Assert.Equal(0f, Closeup.blur.BlurAmount);
            Assert.False(Main.enabled);
            Assert.False(FollowCamera.Instance.MainRaycaster.enabled);
            Assert.False(environment.activeSelf);
            // DeskZoomed is 1 while the desk zoom is open, and DeskVisits counts entries into it.
            Assert.Equal(1, CameraData.DeskZoomed.GetValue());
            Assert.Equal(1, CameraData.DeskVisits.GetValue());
            Assert.Contains("Message: Notes cover the desk.", Host.Screen());
            Assert.Contains("Back Label: Back", Host.Screen());

            // This first Back click leaves the zoom open. Only after the Space press does the
            // second Back click zoom out.
            Host.Click("Back");
            Host.Wait(0.3f);
            Assert.True(AdventureCore.SceneManager.instance.isZoomed);
            Host.Key(KeyCode.Space);
            Host.Click("Back");
            Host.Wait(0.5f);

            Assert.False(AdventureCore.SceneManager.instance.isZoomed);
            // Leaving the zoom clears DeskZoomed back to 0 and restores everything that zooming in
            // had switched off.
            Assert.Equal(0, CameraData.DeskZoomed.GetValue());
            Assert.Equal(2, CameraData.DeskCandle.GetValue());
            Assert.Equal(1, CameraData.DeskNotesRead.GetValue());
            Assert.False(Closeup.gameObject.activeSelf);
            Assert.True(Main.enabled);
            Assert.True(FollowCamera.Instance.MainRaycaster.enabled);
            Assert.True(environment.activeSelf);
            Assert.True(HudFixturesShown);
            Assert.Equal(0f, Main.GetComponent<Blur>().BlurAmount);
            Assert.DoesNotContain("Back Label", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H2_CloseupWithoutBlurZoomsInAndOut()
        {
            NewGame();
            // With the Blur component removed from the close-up camera, zooming in and out still
            // has to work, and no exception may be raised.
            Object.DestroyImmediate(Closeup.GetComponent<Blur>());
            Host.Click("Writing Desk");
            Host.Wait(0.3f);
            Assert.True(AdventureCore.SceneManager.instance.isZoomed);
            Assert.Contains("Back Label: Back", Host.Screen());
            Host.Key(KeyCode.Space);
            Host.Click("Back");
            Host.Wait(0.1f);
            Assert.False(AdventureCore.SceneManager.instance.isZoomed);
            Assert.True(Main.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H2_BackConditionKeepsTheZoomUntilItHolds()
        {
            NewGame();
            Host.Click("Wall Safe");
            Host.Wait(0.3f);
            // The safe's zoom keeps the HUD fixtures shown, unlike the desk zoom.
            Assert.True(HudFixturesShown);

            // While the safe's back condition does not hold, neither Escape nor the Back button
            // leaves the zoom. Escape also does not open the pause menu here.
            Host.Key(KeyCode.Escape);
            Host.Click("Back");
            Host.Wait(0.3f);
            Assert.True(AdventureCore.SceneManager.instance.isZoomed);
            Assert.False(GameManager.instance.Hud.IsPauseMenuActive());

            Assert.True(Host.Click("Wall Safe Dial"));
            // After the dial has been clicked the condition holds, and Escape alone zooms out.
            Host.Key(KeyCode.Escape);
            Host.Wait(0.3f);
            Assert.False(AdventureCore.SceneManager.instance.isZoomed);
            Assert.Equal(1, CameraData.SafeVisits.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H2_SceneLoadedWithZoomedCounterSetStartsZoomed()
        {
            NewGame();
            Host.Click("Writing Desk");
            Host.Wait(0.3f);
            Host.Key(KeyCode.Space);
            // F2 is pressed while still zoomed, so DeskZoomed is 1 at that moment, and only then
            // does Escape zoom out.
            Host.Key(KeyCode.F2);
            Host.Key(KeyCode.Escape);
            Host.Wait(0.3f);
            Assert.False(AdventureCore.SceneManager.instance.isZoomed);

            // After F9 and four seconds, the scene has to come up zoomed again from the stored
            // DeskZoomed value of 1.
            Host.Key(KeyCode.F9);
            Host.Wait(4f);

            Assert.True(AdventureCore.SceneManager.instance.isZoomed);
            Assert.True(Closeup.gameObject.activeSelf);
            Assert.False(Main.enabled);
            Assert.Equal(1, CameraData.DeskZoomed.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H3_PopupZoomDropsInAndAClickDropsItOut()
        {
            NewGame();
            PopupZoomManager popup = GameManager.instance.Hud._popupZoomManager;

            Host.Click("Harbor Painting");
            // Right after the Space press the popup sprite is shown and the HUD is already in
            // PopupZoom, before the drop-in animation ends.
            Host.Key(KeyCode.Space);
            Assert.Equal(HudState.PopupZoom, GameManager.instance.Hud.State);
            Assert.True(popup.PopupSprite.enabled);
            Assert.Equal("Harbor Painting Close-up", popup.PopupSprite.sprite.name);
            Host.Wait(0.8f);
            Assert.Equal(HudState.PopupZoom, GameManager.instance.Hud.State);
            // After 0.8 s the sprite has landed exactly on CenteredPos.
            Assert.Equal(popup.CenteredPos.position, popup.PopupSprite.rectTransform.position);

            Host.Key(KeyCode.Mouse0);
            Host.Wait(0.8f);
            Assert.Equal(HudState.Explore, GameManager.instance.Hud.State);
            Assert.False(popup.PopupSprite.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H4_TrialZoomFollowsTheSpeakerAndEndsWithTheHearing()
        {
            NewGame();
            Host.Click("Courtroom Door");
            // Four seconds cover the scene change into the courtroom.
            Host.Wait(4f);
            Assert.Equal(Scenes.CameraCourtroom, SceneWrangler.instance.ActiveScene);
            GameObject crowd = GameObject.Find("Gallery Crowd");

            Host.Click("Gavel");
            // The gavel opens a trial zoom on the close-up camera at (-6, 0), size 2. The gallery
            // crowd is hidden and the witness stand spotlight exists.
            Host.Wait(2.5f);
            Assert.False(Main.enabled);
            Assert.True(Closeup.gameObject.activeSelf);
            AssertAt(Closeup.TargetCamera, -6f, 0f, 2f);
            Assert.False(crowd.activeSelf);
            Assert.True(GameObject.Find("Witness Stand Spotlight") != null);

            // Each Return advances a line. The zoom follows the speaker: (6, 1) at size 3 with the
            // prosecution spotlight, then back to (-6, 0).
            Host.Key(KeyCode.Return);
            Host.Wait(1f);
            Assert.Contains("Camera Nameplate Text: ZEBEDE", Host.Screen());
            AssertAt(Closeup.TargetCamera, 6f, 1f, 3f);
            Assert.True(GameObject.Find("Prosecution Bench Spotlight") != null);

            Host.Key(KeyCode.Return);
            Host.Wait(1f);
            AssertAt(Closeup.TargetCamera, -6f, 0f, 2f);
            // The last Return ends the hearing: ActiveZoom becomes null, the main camera is back
            // on and the close-up is hidden.
            Host.Key(KeyCode.Return);
            Host.Wait(1f);
            Assert.Null(AdventureCore.SceneManager.instance.TrialManager.ActiveZoom);
            Assert.True(Main.enabled);
            Assert.False(Closeup.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void H5_WakeUpFadeBlinksBlurRampsAndCallsBackRadialBlurRenders()
        {
            NewGame();
            BlinkEffect blink = Main.GetComponent<BlinkEffect>();
            Host.Click("Bunk Bed");
            float half = 0f;
            float full = 0f;
            // Steps about two seconds of frames and records the largest blink closure in each
            // second. The first second should reach roughly half closed and the second about fully
            // closed.
            for (float t = 0f; t < 2f; t += Time.FrameLength)
            {
                Engine.Step();
                if (t < 1f)
                {
                    half = Mathf.Max(half, blink.Closed);
                }
                else
                {
                    full = Mathf.Max(full, blink.Closed);
                }
            }
            Assert.InRange(half, 0.4f, 0.5f);
            Assert.InRange(full, 0.9f, 1f);
            // By the end the eyes are open again and the fader image is inactive.
            Assert.Equal(0f, blink.Closed);
            Assert.False(Kit.Get<Image>(SceneWrangler.instance, "_fader").gameObject.activeSelf);

            Blur blur = Main.GetComponent<Blur>();
            bool called = false;
            // DoBlur is started as a coroutine on FollowCamera. Its second argument is the stop
            // condition (amount reaches 1) and its third is the callback.
            IEnumerator ramp = blur.DoBlur(true, () => blur.BlurAmount == 1f, () => called = true);
            FollowCamera.Instance.StartCoroutine(ramp);
            // At 0.075 s the ramp is part-way, and the callback has not run yet.
            Host.Wait(0.075f);
            Assert.InRange(blur.BlurAmount, 0.3f, 0.7f);
            Assert.False(called);
            // By 0.175 s the amount is exactly 1 and the callback has run.
            Host.Wait(0.1f);
            Assert.Equal(1f, blur.BlurAmount);
            Assert.True(called);

            // Reads the radial blur's private material through Kit and checks that it was built
            // with the "Radial Blur" shader.
            Material radial = Kit.Get<Material>(Main.GetComponent<RadialBlur>(), "rbMaterial");
            Assert.Equal("Radial Blur", radial.shader.name);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
