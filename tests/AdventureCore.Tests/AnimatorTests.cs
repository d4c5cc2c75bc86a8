// Jobs L1 (StateMachineBehaviours on state enter/update/exit) and L2 (animation-event, UnityEvent and every-frame helpers), played on the host's animator stage.
using System.Linq;
using AdventureHost;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    public class AnimatorTests : HostTest
    {
        /// <summary>
        /// Shared setup for every test here: starts a new game, walks through the stage door and
        /// asserts the animator stage is the active scene, so each test begins from the same
        /// freshly loaded stage. The door click's result is asserted so that a missing door fails
        /// at this point rather than as a confusing state mismatch later.
        /// </summary>
        private static void EnterStage()
        {
            NewGame();
            Assert.True(Host.Click("Stage Door"));
            Host.Wait(3f);
            Assert.Equal(Scenes.AnimatorStage, SceneWrangler.instance.ActiveScene);
        }

        /// <summary>
        /// Looks the object up by name on every call instead of caching it, so it returns whatever
        /// object holds that name now. GameObject.Find only returns active objects, so asking for
        /// an inactive or absent one throws a NullReferenceException at GetComponent.
        /// </summary>
        private static Animator Anim(string name)
        {
            return GameObject.Find(name).GetComponent<Animator>();
        }

        /// <summary>
        /// Reads only animator layer 0, so a state reached on another layer reads as false. During
        /// a transition the current state is still the source state, which is why most callers wait
        /// a little after a click before asking.
        /// </summary>
        private static bool In(string name, string state)
        {
            return Anim(name).GetCurrentAnimatorStateInfo(0).IsName(state);
        }

        /// <summary>
        /// Reads a game-data counter's current integer value by name. The tests use it to check the
        /// counters that the state behaviours raise, lower or set.
        /// </summary>
        private static int Count(string counter)
        {
            return GameData.Counter(counter).GetValue();
        }

        /// <summary>
        /// Clicking the lamp twice turns it on and then off. Uses rises only on entering On, while
        /// Lit follows the state up and down. The portrait highlight is drawn only while the lamp
        /// is lit. After leaving for another room and coming back, the screen line reports the
        /// rebuilt lamp as off, with one use and loaded. A further click then raises Uses to 2, so
        /// the counter survives the scene reload.
        /// </summary>
        [Fact]
        public void L1_LampCountersAndHighlightFollowItsStatesAndLoadingWaitsForCounterValues()
        {
            EnterStage();
            Assert.True(In("Stage Lamp", "Off"));

            // The 0.1 second wait lets the animator take the transition before its state, the
            // counters and the screen text are read. The same pause follows most clicks in these
            // tests.
            Assert.True(Host.Click("Stage Lamp"));
            Host.Wait(0.1f);
            Assert.True(In("Stage Lamp", "On"));
            Assert.Equal(1, Count("Stage Lamp Uses"));
            Assert.Equal(1, Count("Stage Lamp Lit"));
            Assert.Contains("image Portrait Highlight: Portrait Highlight", Host.Screen());

            Host.Click("Stage Lamp");
            Host.Wait(0.1f);
            Assert.True(In("Stage Lamp", "Off"));
            Assert.Equal(0, Count("Stage Lamp Lit"));
            Assert.Equal(1, Count("Stage Lamp Uses"));
            Assert.DoesNotContain("image Portrait Highlight", Host.Screen());

            // Leaving and re-entering reloads the stage. The next screen assertion therefore
            // checks state rebuilt from the counters rather than the animator left over from
            // before.
            Assert.True(Host.Click("Joey Room Door"));
            Host.Wait(3f);
            Assert.True(Host.Click("Stage Door"));
            Host.Wait(3f);
            Assert.Contains("animator Stage Lamp: Lamp Off | Use off | Uses 1 | Loaded on", Host.Screen());
            Host.Click("Stage Lamp");
            Host.Wait(0.1f);
            Assert.True(In("Stage Lamp", "On"));
            Assert.Equal(2, Count("Stage Lamp Uses"));
            // Each test ends by asserting that the engine recorded no exception during the run.
            // This catches failures inside behaviours that the state assertions alone would not
            // reveal.
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// While the curtain's Show state runs, the HUD fixtures and the show UI are hidden and the
        /// hero cannot move. A lamp click does nothing, and the lamp stays Off. About two seconds
        /// later the curtain reaches Closed. The fixtures and hero movement come back, but the show
        /// UI stays hidden, and the lamp responds to clicks again.
        /// </summary>
        [Fact]
        public void L1_CurtainShowTurnsInputHudAndHeroOffUntilItEnds()
        {
            EnterStage();
            Hud hud = GameManager.instance.Hud;
            GameObject fixtures = hud.transform.Find("Fixtures").gameObject;
            GameObject showUi = hud.transform.Find("Show UI").gameObject;
            Hero hero = SceneManager.instance.CurrentHero;

            Assert.True(Host.Click("Stage Curtain"));
            Host.Wait(0.1f);
            Assert.True(In("Stage Curtain", "Show"));
            Assert.False(fixtures.activeSelf);
            Assert.False(showUi.activeSelf);
            Assert.False(hero.CanMove);
            // This click is expected to be ignored while input is off, so its result is
            // deliberately not asserted.
            Host.Click("Stage Lamp");
            Host.Wait(0.1f);
            Assert.True(In("Stage Lamp", "Off"));

            Host.Wait(2f);
            Assert.True(In("Stage Curtain", "Closed"));
            Assert.True(fixtures.activeSelf);
            Assert.False(showUi.activeSelf);
            Assert.True(hero.CanMove);
            Host.Click("Stage Lamp");
            Host.Wait(0.1f);
            Assert.True(In("Stage Lamp", "On"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The crane's states move the cameras in turn. Zoom raises the main camera by 1 unit, sets
        /// its orthographic size to 3, and sets the monitor camera to size 2 at height 1.5. A shake
        /// follows and then settles back on the hero's x. Pan centres the view on the gong's x to
        /// one decimal, and Rest returns it to the hero.
        /// </summary>
        [Fact]
        public void L1_CraneZoomsFramesShakesAndPansTheCamera()
        {
            EnterStage();
            Camera main = GameManager.instance.MainCamera;
            Camera monitor = GameObject.Find("Monitor Camera").GetComponent<Camera>();
            Vector3 before = main.transform.position;

            // There is no wait after this click: the zoom, framing and monitor values are asserted
            // in the same step, so they must be applied as soon as Zoom is entered.
            Assert.True(Host.Click("Stage Crane"));
            Assert.True(In("Stage Crane", "Zoom"));
            Assert.Equal(before.y + 1f, main.transform.position.y, 3);
            Assert.Equal(3f, main.orthographicSize);
            Assert.Equal(2f, monitor.orthographicSize);
            Assert.Equal(1.5f, monitor.transform.position.y, 3);

            // The hero's x is taken as the resting camera x. Over 20 single steps, any one frame
            // where the camera strays more than 0.0001 from it counts as a shake, so the check
            // does not depend on the shake's pattern or amplitude.
            float heroX = SceneManager.instance.CurrentHero.transform.position.x;
            bool shook = false;
            for (int i = 0; i < 20; i++)
            {
                Engine.Step();
                shook |= Mathf.Abs(main.transform.position.x - heroX) > 1e-4f;
            }
            Assert.True(shook);
            // After the shake the camera must come back to the hero's x to three decimal places.
            Host.Wait(0.4f);
            Assert.Equal(heroX, main.transform.position.x, 3);

            Host.Wait(1f);
            Assert.True(In("Stage Crane", "Pan"));
            Assert.Equal(GameObject.Find("Stage Gong").transform.position.x, main.transform.position.x, 1);
            Host.Wait(2f);
            Assert.True(In("Stage Crane", "Rest"));
            Assert.Equal(heroX, main.transform.position.x, 1);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Kit.Get reads the music manager's private _silence snapshot. The preconditions confirm
        /// that the stage music is playing and that silence is not yet the active snapshot, so the
        /// later equality shows the radio switched to it.
        /// </summary>
        [Fact]
        public void L1_RadioPlaysItsJingleStartsTheStaticAndStopsTheMusic()
        {
            EnterStage();
            MusicManager music = GameManager.instance.MusicManager;
            AudioMixerSnapshot silence = Kit.Get<AudioMixerSnapshot>(music, "_silence");
            Assert.Contains(music.ActiveSources, s => s.isPlaying && s.clip == AnimatorData.StageMusic);
            Assert.NotEqual(silence, silence.audioMixer.activeSnapshot);
            AudioSource radioStatic = GameObject.Find("Radio Static").GetComponent<AudioSource>();

            Assert.True(Host.Click("Stage Radio"));
            Host.Wait(0.1f);
            Assert.True(In("Stage Radio", "On"));
            // The jingle is searched for on every AudioSource in the scene, since the test does
            // not pin down which source plays it. The static is asserted as not playing yet, and
            // it starts only half a second later, so it is delayed relative to the jingle.
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == AnimatorData.Jingle);
            Assert.False(radioStatic.isPlaying);
            Assert.Equal(silence, silence.audioMixer.activeSnapshot);
            Host.Wait(0.5f);
            Assert.True(radioStatic.isPlaying);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_FuseSetsOffTheVfxWhichShowAndHideTheirSprites()
        {
            EnterStage();
            SpriteRenderer sparks = GameObject.Find("Stage Sparks").GetComponent<SpriteRenderer>();
            SpriteRenderer smoke = GameObject.Find("Stage Smoke").GetComponent<SpriteRenderer>();

            // The timeline from the click is as follows. At 0.3 s the sparks are still Hidden with
            // their sprite off. At 0.6 s they are in Burst with the sprite on. At 1.1 s they are
            // Hidden and off again, while the smoke is still Hidden. At 1.4 s the smoke is in
            // Burst with its sprite on. Each renderer's enabled flag is checked beside its state
            // to show the state drives it.
            Assert.True(Host.Click("Stage Fuse"));
            Host.Wait(0.3f);
            Assert.True(In("Stage Sparks", "Hidden"));
            Assert.False(sparks.enabled);
            Host.Wait(0.3f);
            Assert.True(In("Stage Sparks", "Burst"));
            Assert.True(sparks.enabled);
            Host.Wait(0.5f);
            Assert.True(In("Stage Sparks", "Hidden"));
            Assert.False(sparks.enabled);
            Assert.True(In("Stage Smoke", "Hidden"));
            Host.Wait(0.3f);
            Assert.True(In("Stage Smoke", "Burst"));
            Assert.True(smoke.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_WardrobeShowsMovesAndHidesObjectsAndSwapsControllers()
        {
            EnterStage();
            GameObject wardrobe = GameObject.Find("Stage Wardrobe");
            SpriteRenderer coat = GameObject.Find("Wardrobe Coat").GetComponent<SpriteRenderer>();
            // Resources.FindObjectsOfTypeAll is used because the ghost starts inactive, and
            // GameObject.Find does not return inactive objects. First throws if no transform has
            // that name.
            GameObject ghost = Resources.FindObjectsOfTypeAll<Transform>().First(t => t.name == "Wardrobe Ghost").gameObject;
            Animator heroSprite = Anim("Joey Sprite");
            // The hero's controller is captured before the click, so the swap can be proven by
            // inequality as well as by the new controller's name.
            RuntimeAnimatorController heroController = heroSprite.runtimeAnimatorController;
            SpriteRenderer[] heroRenderers = SceneManager.instance.CurrentHero.GetComponentsInChildren<SpriteRenderer>();
            Assert.False(coat.enabled);
            Assert.False(ghost.activeSelf);

            // Opening the wardrobe shows the coat and activates the ghost at sorting order 7. It
            // also flips the wardrobe sprite and gives the mirror an override controller. The
            // hero's controller is swapped to the costume one, and every sprite renderer under the
            // hero is disabled.
            Assert.True(Host.Click("Stage Wardrobe"));
            Host.Wait(0.1f);
            Assert.True(In("Stage Wardrobe", "Open"));
            Assert.True(coat.enabled);
            Assert.True(ghost.activeSelf);
            Assert.Equal(7, ghost.GetComponent<SpriteRenderer>().sortingOrder);
            Assert.True(wardrobe.GetComponent<SpriteRenderer>().flipX);
            Assert.IsType<AnimatorOverrideController>(Anim("Stage Mirror").runtimeAnimatorController);
            Assert.Equal("Joey Stage Costume", heroSprite.runtimeAnimatorController.name);
            Assert.NotEqual(heroController, heroSprite.runtimeAnimatorController);
            Assert.All(heroRenderers, r => Assert.False(r.enabled));
            // Re-enabling one hero renderer and stepping once shows that the hiding is reapplied
            // every frame while the wardrobe is Open, not only on entering the state.
            heroRenderers[0].enabled = true;
            Engine.Step();
            Assert.False(heroRenderers[0].enabled);

            // Closing reverses the changes: coat and ghost hidden, wardrobe sorting order 2, ghost
            // moved to (3, -1, 0) and flip cleared.
            Host.Click("Stage Wardrobe");
            Host.Wait(0.1f);
            Assert.True(In("Stage Wardrobe", "Closed"));
            Assert.False(coat.enabled);
            Assert.False(ghost.activeSelf);
            Assert.Equal(2, wardrobe.GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Equal(new Vector3(3f, -1f, 0f), ghost.transform.position);
            Assert.False(wardrobe.GetComponent<SpriteRenderer>().flipX);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_AnimFinishMessengerCompletesTheHerosOneShotOnEnterOrExit()
        {
            // The wardrobe is opened first, leaving the hero on the swapped controller before the
            // footlights start the one-shot.
            EnterStage();
            Host.Click("Stage Wardrobe");
            Host.Wait(0.1f);

            // The wave message appears on entering Wave. Space dismisses it, and the hero moves on
            // to Bow with no message showing. The bow message appears only once Bow is left for
            // Stand, so one messenger fires on enter and the other on exit.
            Host.Click("Stage Footlights");
            Host.Wait(0.1f);
            Assert.True(In("Joey Sprite", "Wave"));
            Assert.Equal("Joey waves to the empty seats.", MessageText);
            Host.Key(KeyCode.Space);
            Host.Wait(0.7f);
            Assert.True(In("Joey Sprite", "Bow"));
            Assert.Null(MessageText);
            Host.Wait(0.6f);
            Assert.True(In("Joey Sprite", "Stand"));
            Assert.Equal("Joey takes a bow.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_SwitchboardWorksTheBellsParametersFoundByTagAndName()
        {
            EnterStage();
            Animator bell = Anim("Stage Bell");
            Animator board = Anim("Stage Switchboard");
            // Muted starts true, and Hush is set on the bell before the click. The bell must still
            // enter Ringing and stay there 0.2 s later, and the flip must clear Muted.
            Assert.True(bell.GetBool("Muted"));
            bell.SetTrigger("Hush");

            Assert.True(Host.Click("Stage Switchboard"));
            Host.Wait(0.1f);
            Assert.True(In("Stage Switchboard", "Flip"));
            // Entering Flip sets Lit, Volume 3, Armed and Polished on the bell found by tag and
            // name, and clears Muted. On the board itself it sets Flips to 1 and Roll to a value
            // from 1 to 3 inclusive.
            Assert.True(bell.GetBool("Lit"));
            Assert.Equal(3, bell.GetInteger("Volume"));
            Assert.False(bell.GetBool("Muted"));
            Assert.True(bell.GetBool("Armed"));
            Assert.True(bell.GetBool("Polished"));
            Assert.Equal(1, board.GetInteger("Flips"));
            Assert.InRange(board.GetInteger("Roll"), 1, 3);
            Assert.True(In("Stage Bell", "Ringing"));
            Host.Wait(0.2f);
            Assert.True(In("Stage Bell", "Ringing"));

            // After another 0.4 s the switchboard is back in Idle. Leaving Flip clears Armed, and
            // the bell goes Quiet.
            Host.Wait(0.4f);
            Assert.True(In("Stage Switchboard", "Idle"));
            Assert.False(bell.GetBool("Armed"));
            Assert.True(In("Stage Bell", "Quiet"));

            // A second flip turns Lit off while Flips goes to 2, so Lit alternates while Flips
            // keeps counting.
            Host.Click("Stage Switchboard");
            Host.Wait(0.1f);
            Assert.False(bell.GetBool("Lit"));
            Assert.Equal(2, board.GetInteger("Flips"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_PigeonPicksWeightedActionsAtRandomIntervalsAndIdlesWhilePaused()
        {
            EnterStage();
            Animator pigeon = Anim("Stage Pigeon");
            // The pigeon's actions are random, so the bounds after 20 seconds are loose: at least
            // one coo, more pecks than coos, and 20 to 80 actions in all.
            Host.Wait(20f);
            int pecks = pigeon.GetInteger("Pecks");
            int coos = pigeon.GetInteger("Coos");
            Assert.True(coos > 0);
            Assert.True(pecks > coos);
            Assert.InRange(pecks + coos, 20, 80);

            // A click sets Pause. The counts are taken after half a second and must be unchanged 5
            // seconds later, with the pigeon sitting in Idle.
            Assert.True(Host.Click("Stage Pigeon"));
            Host.Wait(0.5f);
            Assert.True(pigeon.GetBool("Pause"));
            Assert.True(In("Stage Pigeon", "Idle"));
            pecks = pigeon.GetInteger("Pecks");
            coos = pigeon.GetInteger("Coos");
            Host.Wait(5f);
            Assert.Equal(pecks, pigeon.GetInteger("Pecks"));
            Assert.Equal(coos, pigeon.GetInteger("Coos"));

            // A second click clears Pause, and the total number of actions must grow within the
            // next 5 seconds.
            Host.Click("Stage Pigeon");
            Host.Wait(5f);
            Assert.False(pigeon.GetBool("Pause"));
            Assert.True(pigeon.GetInteger("Pecks") + pigeon.GetInteger("Coos") > pecks + coos);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_GongRunsItsOutcomesAndHeaderThenEchoes()
        {
            EnterStage();
            // At 0.1 s Ring has begun: the Begun and Rung counters are at 1, Triggered is still 0,
            // and the header shows the gong line. By 1.7 s the gong is in Echo, with Triggered,
            // Ended and Left each at 1 and the ripple active. By 2.9 s it is Still and the ripple
            // is hidden again.
            Assert.True(Host.Click("Stage Gong"));
            Host.Wait(0.1f);
            // The ripple is looked up only after the click, because GameObject.Find does not see
            // it while it is inactive.
            GameObject ripple = GameObject.Find("Gong Ripple");
            Assert.True(In("Stage Gong", "Ring"));
            Assert.Equal(1, Count("Stage Gong Begun"));
            Assert.Equal(1, Count("Stage Gong Rung"));
            Assert.Equal(0, Count("Stage Gong Triggered"));
            Assert.Contains("Header Line 1: Gong!", Host.Screen());

            Host.Wait(1.6f);
            Assert.True(In("Stage Gong", "Echo"));
            Assert.Equal(1, Count("Stage Gong Triggered"));
            Assert.Equal(1, Count("Stage Gong Ended"));
            Assert.Equal(1, Count("Stage Gong Left"));
            Assert.True(ripple.activeSelf);
            Host.Wait(1.2f);
            Assert.True(In("Stage Gong", "Still"));
            Assert.False(ripple.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L1_CartRollsToItsStopSetsArrivedAndPlantsTheFlagOnLeaving()
        {
            EnterStage();
            GameObject cart = GameObject.Find("Stage Cart");

            Assert.True(Host.Click("Stage Cart"));
            // Mid-roll at 0.5 s the cart's x lies between -1.9 and 3.9. By 3 s it is within 3.8 to
            // 4, Arrived is set and the state is Stopped. The flag planted on leaving Rolling sits
            // at (4, -1, 0).
            Host.Wait(0.5f);
            Assert.True(In("Stage Cart", "Rolling"));
            Assert.InRange(cart.transform.position.x, -1.9f, 3.9f);
            Host.Wait(2.5f);
            Assert.InRange(cart.transform.position.x, 3.8f, 4f);
            Assert.True(Anim("Stage Cart").GetBool("Arrived"));
            Assert.True(In("Stage Cart", "Stopped"));
            Assert.Equal(new Vector3(4f, -1f, 0f), GameObject.Find("Cart Flag").transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L2_AnimationEventsSpeedUpSortAndTriggerFromKeyframes()
        {
            EnterStage();
            GameObject gong = GameObject.Find("Stage Gong");

            // The ripple is reached through the gong's transform, because GameObject.Find would
            // miss it while it is inactive.
            Assert.False(gong.transform.Find("Gong Ripple").gameObject.activeSelf);
            Assert.True(Host.Click("Stage Gong"));
            Host.Wait(0.1f);
            // Keyframe events after the click activate the ripple, set the gong's sorting order to
            // 3, and move Speed from 1 to 2.5 by 0.6 s. A second ring, once the gong is Still,
            // reads Speed 3 at 0.6 s.
            Assert.True(gong.transform.Find("Gong Ripple").gameObject.activeSelf);
            Assert.Equal(3, gong.GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Equal(1f, Anim("Stage Gong").GetFloat("Speed"));
            Host.Wait(0.5f);
            Assert.Equal(2.5f, Anim("Stage Gong").GetFloat("Speed"));
            Host.Wait(3f);
            Assert.True(In("Stage Gong", "Still"));
            Assert.True(Host.Click("Stage Gong"));
            Host.Wait(0.6f);
            Assert.Equal(3f, Anim("Stage Gong").GetFloat("Speed"));

            Assert.True(In("Stage Bell", "Quiet"));
            // Setting the component's trigger field true for exactly one step makes it fire as an
            // animated keyframe would. The field is cleared straight after that step. Hush then
            // sends the bell back to Quiet.
            SetTriggerFromKeyFrame keyed = gong.GetComponent<SetTriggerFromKeyFrame>();
            keyed.trigger = true;
            Engine.Step();
            keyed.trigger = false;
            Assert.True(In("Stage Bell", "Ringing"));
            Anim("Stage Bell").SetTrigger("Hush");
            Host.Wait(0.2f);
            Assert.True(In("Stage Bell", "Quiet"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L2_EveryFrameHelpersOrderScrollAndDetect()
        {
            EnterStage();
            GameObject crate = GameObject.Find("Stage Crate");
            // The crate and its lid start at sorting order 100 with z at -0.1. Moving the crate to
            // (0, 1, 0) and stepping once gives -150, so the order is recomputed from the position
            // every frame.
            Assert.Equal(100, crate.GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Equal(100, GameObject.Find("Crate Lid").GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Equal(-0.1f, crate.transform.position.z, 3);
            crate.transform.position = new Vector3(0f, 1f, 0f);
            Engine.Step();
            Assert.Equal(-150, crate.GetComponent<SpriteRenderer>().sortingOrder);

            // The pillar starts at order 10. Once the hero has walked to screen point (1360, 540)
            // and ends above y = -1, the order is -10, so it depends on the hero's position.
            SpriteRenderer pillar = GameObject.Find("Stage Pillar").GetComponent<SpriteRenderer>();
            Assert.Equal(10, pillar.sortingOrder);

            // The backdrop's x increases within half a second and after 2.5 s lies between 0 and
            // 4.
            Transform backdrop = GameObject.Find("Stage Backdrop").transform;
            float x = backdrop.position.x;
            Host.Wait(0.5f);
            Assert.True(backdrop.position.x > x);
            Host.Wait(2f);
            Assert.InRange(backdrop.position.x, 0f, 4f);
            // The clouds scroll by texture offset rather than by moving: offset x equals Time.time
            // times 0.1 to three places, so a Time.time of 30 gives 3.
            Assert.Equal(Time.time * 0.1f, GameObject.Find("Stage Clouds").GetComponent<Renderer>().material.mainTextureOffset.x, 3);
            Host.Click("Stage Floor", new Vector2(1360f, 540f));
            Host.Wait(3f);
            Assert.True(SceneManager.instance.CurrentHero.transform.position.y > -1f);
            Assert.Equal(-10, pillar.sortingOrder);

            // Trigger messages are sent directly instead of through physics. The puddle does not
            // count as a decal, the paint splat does, and exiting the splat clears AnyDectected
            // again.
            DecalDetection mop = GameObject.Find("Stage Mop").GetComponent<DecalDetection>();
            mop.gameObject.SendMessage("OnTriggerEnter", GameObject.Find("Puddle").GetComponent<Collider>());
            Assert.False(mop.AnyDectected);
            mop.gameObject.SendMessage("OnTriggerEnter", GameObject.Find("Paint Splat").GetComponent<Collider>());
            Assert.True(mop.AnyDectected);
            mop.gameObject.SendMessage("OnTriggerExit", GameObject.Find("Paint Splat").GetComponent<Collider>());
            Assert.False(mop.AnyDectected);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L2_BGMoverWithNoHorizontalSpeedOnlyScrollsVertically()
        {
            EnterStage();
            // The object is new, at the origin, with vertical speed -1 and XLength 4 but no
            // horizontal speed. After half a second x is exactly 0 and y lies between -0.6 and
            // -0.4, so the length alone causes no horizontal movement.
            BGMover rain = new GameObject("Stage Rain").AddComponent<BGMover>();
            rain.YDistPerTick = -1f;
            rain.XLength = 4f;
            Host.Wait(0.5f);
            Assert.Equal(0f, rain.transform.position.x);
            Assert.InRange(rain.transform.position.y, -0.6f, -0.4f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L2_StageScreenHelpersCapitaliseFitHighlightFilterAndShowTheCaret()
        {
            EnterStage();
            GameObject sign = GameObject.Find("Stage Sign");
            Text signText = sign.GetComponent<Text>();
            // The sign's text is kept in upper case: lower-case text assigned directly becomes
            // upper case after a single step.
            Assert.Equal("NOW SHOWING: THE ANIMATOR STAGE", signText.text);
            signText.text = "encore tonight";
            Engine.Step();
            Assert.Equal("ENCORE TONIGHT", signText.text);

            RectTransform signRect = (RectTransform)sign.transform;
            // The sign starts at 200 by 40. Setting maxWidth to 0 and stepping gives a width of
            // 140.
            Assert.Equal(200f, signRect.rect.width);
            Assert.Equal(40f, signRect.rect.height);
            sign.GetComponent<MultiAxisContentSizeFitter>().maxWidth = 0f;
            Engine.Step();
            Assert.Equal(140f, signRect.rect.width);

            // A click on the cord at x 400 is rejected and the curtain stays Closed. A click at x
            // 365 is accepted and starts Show, so the cord takes clicks only at some points inside
            // it.
            Assert.False(Host.Click("Curtain Cord", new Vector2(400f, 600f)));
            Assert.True(In("Stage Curtain", "Closed"));
            Assert.True(Host.Click("Curtain Cord", new Vector2(365f, 600f)));
            Assert.True(In("Stage Curtain", "Show"));

            Text label = GameObject.Find("Stage Program Label").GetComponent<Text>();
            // Hovering turns the label to (1, 0.8, 0.2), and clicking resets it to white.
            Assert.True(Host.Hover("Stage Program"));
            Assert.Equal(new Color(1f, 0.8f, 0.2f), label.color);
            Host.Click("Stage Program");
            Assert.Equal(Color.white, label.color);

            GameObject guestbook = GameObject.Find("Stage Guestbook");
            // After StartCaret the caret's canvas renderer has no material. One step later it
            // holds the default graphic material.
            guestbook.SendMessage("StartCaret");
            Assert.Null(GameObject.Find("Stage Guestbook Input Caret").GetComponent<CanvasRenderer>().GetMaterial());
            Engine.Step();
            Assert.Equal(Graphic.defaultGraphicMaterial, GameObject.Find("Stage Guestbook Input Caret").GetComponent<CanvasRenderer>().GetMaterial());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void L2_ButtonMenuDisablesEnablesAndSelectsThePauseMenuButtons()
        {
            EnterStage();
            Host.Key(KeyCode.Escape);
            PauseMenu menu = Object.FindObjectOfType<PauseMenu>();
            Assert.NotNull(menu);
            Button[] buttons = menu.GetComponentsInChildren<Button>();

            // While the buttons are disabled, none is interactable, SelectButton leaves the
            // selection elsewhere, and a Resume click leaves timeScale at 0. Once they are
            // enabled, SelectButton selects, Deselect clears the selection and Resume restores
            // timeScale to 1.
            menu.DisableButtons();
            Assert.All(buttons, b => Assert.False(b.interactable));
            menu.SelectButton(buttons[1]);
            Assert.NotEqual(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);
            Host.Click("Resume");
            Assert.Equal(0f, Time.timeScale);

            menu.EnableButtons();
            Assert.All(buttons, b => Assert.True(b.interactable));
            menu.SelectButton(buttons[1]);
            Assert.Equal(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);
            menu.Deselect();
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            Host.Click("Resume");
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
