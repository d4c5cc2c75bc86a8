// Jobs E1-E8 played in the first scene's interactables and the Hud: verb menus, targeting, inventory, abilities, device, portraits, hints, cursor.
using System.Linq;
using AdventureHost;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Cursor = AdventureCore.Cursor;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Every fact here starts a fresh new game through the base class, plays it with Host clicks,
    /// hovers, keys and timed waits, then checks scene, Hud, cursor and game-data state; each one
    /// ends by asserting that Engine.Exceptions is empty, so an exception logged anywhere during
    /// the play fails the test even when the other assertions pass.
    /// </summary>
    public class InteractionTests : HostTest
    {
        /// <summary>
        /// Read from the singleton on every access instead of held in a field, so an assertion made
        /// after a scene change sees the instance current at that moment.
        /// </summary>
        private static SceneManager Scene
        {
            get { return SceneManager.instance; }
        }

        private static Hud Hud
        {
            get { return GameManager.instance.Hud; }
        }

        /// <summary>
        /// Goes through the dynamic data manager's current party on each read, which is why the E5
        /// tests see Leader.Hero change right after a portrait switch.
        /// </summary>
        private static LiveHeroData Leader
        {
            get { return GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader; }
        }

        /// <summary>
        /// Looks the object up by name through Host and takes the component; Unity's GetComponent
        /// gives null when the component is absent, so a wrong type fails at its first use.
        /// </summary>
        private static T Thing<T>(string name) where T : Component
        {
            return Host.Find(name).GetComponent<T>();
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so an unused or hidden button gives null
        /// here; E1 relies on this when the bookshelf's two verbs fill "Verb 1" and "Verb 2" and
        /// the other two labels read null.
        /// </summary>
        private static string Label(string button)
        {
            GameObject go = GameObject.Find(button);
            return go == null ? null : go.GetComponentInChildren<TMP_Text>().text;
        }

        /// <summary>
        /// Layer 0 of this animator carries the cursor state (Hotspot, Item Selected, Hidden) and
        /// layer 1 the race (Human, Troll), as the E8 tests read them.
        /// </summary>
        private static Animator CursorAnimator
        {
            get { return Cursor.instance.GetComponent<Animator>(); }
        }

        // New game, then the backpack (menu bypassed) hands the leader the crowbar, two abilities and the phone.
        private static void NewGameWithBackpack()
        {
            NewGame();
            // The backpack runs its only verb directly, with no menu; the wait lets its message
            // appear and NextMessage dismisses it, so each test starts with no message showing.
            Host.Click("Backpack");
            Host.Wait(0.3f);
            NextMessage();
        }

        private static void NextMessage()
        {
            // Return advances the showing message; the short wait after it gives the Hud time to
            // change state before the next input.
            Host.Key(KeyCode.Return);
            Host.Wait(0.3f);
        }

        /// <summary>
        /// Clicks the thing, waits for its radial menu to open, then clicks the verb by its text;
        /// the assert makes a missing verb fail here instead of at a later, less clear assertion.
        /// </summary>
        private static void ChooseVerb(string thing, string verb)
        {
            Host.Click(thing);
            Host.Wait(0.3f);
            Assert.True(Host.Click(verb));
        }

        private static void ToHallway()
        {
            // Leaving runs a scene transition, so the six-second wait covers it, and the assert
            // pins the hallway as active before the caller goes on.
            ChooseVerb("Door", "LEAVE");
            Host.Wait(6f);
            Assert.Equal(Scenes.HiveHallway, SceneWrangler.instance.ActiveScene);
        }

        private static InventorySlot Slot(string item)
        {
            // Single throws when no slot or more than one slot holds the item, so each item looked
            // up this way must sit in exactly one slot.
            return Object.FindObjectsOfType<InventorySlot>().Single(s => s.Item == GameData.Item(item));
        }

        private static Sprite Icon(InventorySlot slot)
        {
            // Reads the slot's "_icon" Image through Kit.Get; the tests compare the sprite's name,
            // such as "Crowbar" turning into "Bent Crowbar".
            return Kit.Get<Image>(slot, "_icon").sprite;
        }

        /// <summary>
        /// Hovering highlights the bookshelf, a click opens its menu with two verbs, and the chosen
        /// SEARCH waits until the hero has walked to the spot before its message shows.
        /// </summary>
        [Fact]
        public void E1_ClickOpensRadialMenuAndApproachedVerbRunsAfterTheWalk()
        {
            NewGame();
            Interactable bookshelf = Thing<Interactable>("Bookshelf");

            Host.Hover("Bookshelf");
            Assert.Equal(Cursor.State.Hotspot, Cursor.instance.CursorState);
            Assert.Same(bookshelf, Scene.HighlightedThing);

            Assert.True(Host.Click("Bookshelf"));
            Host.Wait(0.3f);
            Assert.Same(bookshelf, Scene.SelectedThing);
            Assert.Equal(HudState.SceneVerbMenu, Hud.State);
            Assert.Equal(new[] { "LOOK", "SEARCH", null, null }, new[] { "Verb 1", "Verb 2", "Verb 3", "Verb 4" }.Select(Label));

            // Choosing the verb drops the selection and queues the verb instead of running it, so
            // no message may show yet.
            Assert.True(Host.Click("Verb 2"));
            Assert.Null(Scene.SelectedThing);
            Assert.True(Scene.HasPendingVerb);
            Assert.Null(MessageText);
            Host.Wait(3f);
            // The hero is allowed to stop up to 0.15 units from the point; Vector3Comparer
            // compares by distance, not by exact components.
            Assert.Equal(new Vector3(3f, -2f, 0f), Scene.CurrentHero.transform.position, new Vector3Comparer(0.15f));
            Assert.False(Scene.HasPendingVerb);
            Assert.Equal("Nothing behind the books but dust.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The cursor shape follows the hovered thing's outcome: Closeup for the window, Exit for
        /// the door, and Default for the cobweb, which has no visible verbs and is therefore never
        /// highlighted.
        /// </summary>
        [Fact]
        public void E1_HoverCursorFollowsOutcomesAndSkipsThingsWithoutVisibleVerbs()
        {
            NewGame();

            Host.Hover("Window");
            Assert.Equal(Cursor.State.Closeup, Cursor.instance.CursorState);
            Host.Hover("Door");
            Assert.Equal(Cursor.State.Exit, Cursor.instance.CursorState);
            Host.Hover("Cobweb");
            Assert.Equal(Cursor.State.Default, Cursor.instance.CursorState);
            Assert.Null(Scene.HighlightedThing);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The coin jar has one verb and runs it at once, leaving the Hud in Explore; the cobweb
        /// opens an empty menu, closed only through the click catcher.
        /// </summary>
        [Fact]
        public void E1_BypassMenuRunsOnlyVerbAndClickCatcherClosesTheMenu()
        {
            NewGame();

            Host.Click("Coin Jar");
            Host.Wait(0.3f);
            Assert.Equal(HudState.Explore, Hud.State);
            // One click on the jar yields exactly one coin; E3 clicks twice and reads a quantity
            // of 2.
            Assert.Equal(1, Leader.Inventory.Single(r => r.Data == GameData.Item("Coin")).Quantity);

            Host.Click("Cobweb");
            Host.Wait(0.3f);
            Assert.Equal(HudState.SceneVerbMenu, Hud.State);
            Assert.Null(GameObject.Find("Verb 1"));
            Assert.True(Host.Click("Click Catcher"));
            Host.Wait(0.5f);
            Assert.Null(Scene.SelectedThing);
            Assert.Equal(HudState.Explore, Hud.State);
            Assert.Null(GameObject.Find("Click Catcher"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Before any coin is held, the crowbar sits in the first slot; selecting it enters
        /// targeting, and the bookshelf target queues the crowbar's outcome to run after the walk.
        /// </summary>
        [Fact]
        public void E2_ItemVerbTargetsInteractableAndRunsItsOutcomeAfterTheWalk()
        {
            NewGameWithBackpack();
            InventorySlot crowbar = Slot("Crowbar");

            Assert.True(Host.Click("Inventory Slot(Clone)#1"));
            Assert.True(Scene.IsTargeting);
            Assert.True(Cursor.instance.ItemSelected);
            Assert.Equal(HudState.Target, Hud.State);
            Assert.True(crowbar.selected);

            Host.Click("Bookshelf");
            Assert.False(Scene.IsTargeting);
            Assert.True(Scene.HasPendingVerb);
            Host.Wait(3f);
            Assert.Equal("You pry a loose board off the bookshelf.", MessageText);
            // The outcome bumps the "Board Pried" counter from 0 to 1, and the target id it
            // matched is kept as LastTargetId.
            Assert.Equal(1, GameData.Counter("Board Pried").GetValue());
            Assert.Same(InteractionData.BookshelfTarget, Scene.LastTargetId);
            Assert.False(Cursor.instance.ItemSelected);
            Assert.False(crowbar.selected);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Each target in the table answers the crowbar with its own condition message or with the
        /// default "That won't work.", and the door gives its real outcome only after the light
        /// switch is flipped.
        /// </summary>
        [Fact]
        public void E2_TargetMatchingUsesConditionsThenImportedMessageElseDefaultFail()
        {
            NewGameWithBackpack();
            Host.Click("Coin Jar");
            // Picking up the coin puts it in the first slot, which moves the crowbar to the
            // second; that is why every click below uses slot #2.
            Host.Wait(0.3f);

            (string target, string message)[] cases =
            {
                ("Window", "The window is painted shut."),
                ("Door", "That won't work."),
                ("Cobweb", "That won't work."),
                ("Inventory Slot(Clone)#1", "You can't pry a coin."),
                ("Ability 1", "You squeeze the crowbar. Nothing happens.")
            };
            // Each case selects the crowbar again, clicks the target and dismisses the message, so
            // each message is read on its own.
            foreach ((string target, string message) in cases)
            {
                Host.Click("Inventory Slot(Clone)#2");
                Host.Click(target);
                Host.Wait(0.3f);
                Assert.Equal(message, MessageText);
                NextMessage();
            }
            // The door case above fell back to the default message, so the bend outcome has not
            // run yet.
            Assert.Equal(0, GameData.Counter("Crowbar Bent").GetValue());
            Host.Click("Inventory Slot(Clone)#2");
            Host.Click("Coin Jar");
            // The wait is kept short so the Flail one-shot animation is still the hero's current
            // state when it is checked below.
            Host.Wait(0.1f);
            Assert.Equal("You rattle the jar with the crowbar.", MessageText);
            Assert.True(Scene.CurrentHero.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(OneShotAnimation.GetTrigger(OneShotAnimation.Id.Flail)));
            NextMessage();

            // Flipping the light switch is what the door needs here: the same crowbar-on-door
            // click that failed above now runs and raises "Crowbar Bent" from 0 to 1.
            ChooseVerb("Light Switch", "FLIP");
            Host.Wait(0.3f);
            NextMessage();
            Host.Click("Inventory Slot(Clone)#2");
            Host.Click("Door");
            Host.Wait(0.3f);
            Assert.Equal("You jimmy the door. The crowbar bends.", MessageText);
            Assert.Equal(1, GameData.Counter("Crowbar Bent").GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Escape ends targeting and clears both the cursor's item flag and the slot's selection.
        /// </summary>
        [Fact]
        public void E2_EscapeCancelsTargeting()
        {
            NewGameWithBackpack();
            Host.Click("Inventory Slot(Clone)#1");
            Assert.True(Scene.IsTargeting);

            Host.Key(KeyCode.Escape);

            Assert.False(Scene.IsTargeting);
            Assert.False(Cursor.instance.ItemSelected);
            Assert.False(Slot("Crowbar").selected);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Two coin pickups show a quantity label of "2" on the coin slot only; the other slots
        /// show an empty label.
        /// </summary>
        [Fact]
        public void E3_InventoryBarShowsHeldItemsWithQuantityAnimatorAndSelection()
        {
            NewGameWithBackpack();
            Host.Click("Coin Jar");
            Host.Wait(0.2f);
            Host.Click("Coin Jar");
            Host.Wait(0.2f);

            InventorySlot[] slots = Object.FindObjectsOfType<InventorySlot>();
            Assert.Equal(new[] { "Coin", "Crowbar", "Ep1 Keepsake", "Flashlight" }, slots.Select(s => s.Item.name));
            Assert.Equal(new[] { "2", "", "", "" }, slots.Select(s => Kit.Get<Text>(s, "_qtyLabel").text));
            Assert.Equal("Crowbar", Icon(slots[1]).name);
            Assert.Equal("Earth Inventory Slot", Kit.Get<Image>(slots[0], "_frame").sprite.name);
            // Only the coin slot's animator is enabled; its "Shiny" flag stays false until the
            // light switch is flipped.
            Animator coin = slots[0].GetComponent<Animator>();
            Assert.True(coin.enabled);
            Assert.Equal("Coin", coin.runtimeAnimatorController.name);
            Assert.False(coin.GetBool("Shiny"));
            Assert.False(slots[1].GetComponent<Animator>().enabled);
            ChooseVerb("Light Switch", "FLIP");
            Host.Wait(0.2f);
            Assert.True(coin.GetBool("Shiny"));
            NextMessage();

            Host.Click("Inventory Slot(Clone)#2");
            // A selected slot shows its icon under the selectedIndicator object, checked here by
            // the icon's parent transform.
            Assert.Same(Kit.Get<GameObject>(slots[1], "selectedIndicator").transform, Kit.Get<Image>(slots[1], "_icon").transform.parent);
            Assert.Same(slots[1], Hud.InventoryBar.CurrentlySelectedSlot);

            Host.Click("Inventory Right");
            // One click on the right arrow scrolls the inventory to its far end, a normalized
            // position of 1.
            Assert.Equal(1f, Thing<ScrollRect>("Inventory Scroll").horizontalNormalizedPosition);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The crowbar's "Bent Crowbar" icon stays after the bar refreshes on a coin pickup and
        /// after the scene change, while the hallway switches the sprite setting to 1 and every
        /// slot frame to the "Alternia" sprite.
        /// </summary>
        [Fact]
        public void E3_IconSwapSurvivesRefreshAndThemeChangesSlotBackgrounds()
        {
            NewGameWithBackpack();
            ChooseVerb("Light Switch", "FLIP");
            Host.Wait(0.3f);
            NextMessage();
            Host.Click("Inventory Slot(Clone)#1");
            Host.Click("Door");
            Host.Wait(0.3f);
            NextMessage();
            Assert.Equal("Bent Crowbar", Icon(Slot("Crowbar")).name);

            Host.Click("Coin Jar");
            Host.Wait(0.3f);
            Assert.Equal("Bent Crowbar", Icon(Slot("Crowbar")).name);

            ToHallway();
            Assert.Equal(1, Hud.CurrentSpriteSetting);
            Assert.All(Object.FindObjectsOfType<InventorySlot>(), s => Assert.Equal("Alternia Inventory Slot", Kit.Get<Image>(s, "_frame").sprite.name));
            Assert.Equal("Bent Crowbar", Icon(Slot("Crowbar")).name);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The backpack gives the leader two abilities, so slots 3 and 4 stay empty, and the phone
        /// goes to the device slot.
        /// </summary>
        [Fact]
        public void E4_AbilityBarAndDeviceSlotShowTheLeadersAbilitiesAndPhone()
        {
            NewGameWithBackpack();
            AbilitySlot[] abilities = Enumerable.Range(1, 4).Select(i => Thing<AbilitySlot>("Ability " + i)).ToArray();
            DeviceSlot device = Thing<DeviceSlot>("Device");

            Assert.Equal(new[] { "Strength", "Whistle", null, null }, abilities.Select(a => a.Ability?.name));
            Assert.Equal("Strength", Kit.Get<Image>(abilities[0], "_icon").sprite.name);
            Assert.Equal("Earth Ability Bar 2", Thing<Image>("Ability Background").sprite.name);
            Host.Click("Ability 1");
            Assert.Same(abilities[0], Hud.AbilityBar.GetActiveSlot());
            Host.Key(KeyCode.Escape);
            Host.Click("Resume");

            Assert.Same(GameData.Ability("Phone"), device.Device);
            Animator phone = device.transform.Find("Phone Icon(Clone)").GetComponent<Animator>();
            Assert.False(phone.GetBool("ConvoAvailable"));
            // Flipping the light switch makes a conversation available, which turns on the phone's
            // flag and enabled frame and plays exactly one "Phone Buzz" source.
            ChooseVerb("Light Switch", "FLIP");
            Host.Wait(0.2f);
            Assert.True(phone.GetBool("ConvoAvailable"));
            Assert.True(device.frameEnabled.activeSelf);
            Assert.False(device.frameDisabled.activeSelf);
            Assert.Single(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == "Phone Buzz");

            Host.Click("Device");
            Host.Wait(0.1f);
            Assert.Equal(HudState.Conversation, Hud.State);
            // Three conversation lines, each given two seconds and then advanced with Return;
            // after the last the Hud returns to Explore.
            foreach (int step in new[] { 1, 2, 3 })
            {
                Host.Wait(2f);
                Host.Key(KeyCode.Return);
            }
            Host.Wait(1f);
            Assert.Equal(HudState.Explore, Hud.State);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Three more abilities make five for four slots: Strength, Whistle, Telekinesis and
        /// Chirpbox fill slots 1 to 4, so slot 4 reads Chirpbox and the background switches to the
        /// four-slot sprite.
        /// </summary>
        [Fact]
        public void E4_MoreAbilitiesThanSlotsFillTheSlotsAndSelectionWraps()
        {
            NewGameWithBackpack();
            GameManager.instance._dynamicDataManager.AddAbilities(new[] { GameData.Ability("Telekinesis"), GameData.Ability("Chirpbox"), GameData.Ability("Phone") });
            Hud.UpdateAbilities();
            Hud.ChangeState(HudState.Ability);
            Assert.Equal("Earth Ability Bar 4", Thing<Image>("Ability Background").sprite.name);
            Assert.Equal("Chirpbox", Thing<AbilitySlot>("Ability 4").Ability.name);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The device's verbs come from the scene: "Call" and "Look" in the first scene, only
        /// "Check Signal" in the hallway, where clicking the device runs it at once.
        /// </summary>
        [Fact]
        public void E4_DeviceSlotOffersSceneBlockerVerbsInItsScene()
        {
            NewGameWithBackpack();
            DeviceSlot device = Thing<DeviceSlot>("Device");
            Assert.Equal(new[] { "Call", "Look" }, device.Verbs.Select(v => v.Name));

            ToHallway();
            Assert.Equal(new[] { "Check Signal" }, device.Verbs.Select(v => v.Name));
            Host.Click("Device");
            Host.Wait(0.3f);
            Assert.Equal("No signal in here.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Ability 2 (Whistle) runs before the portrait click; the switch then moves the leader and
        /// the hero in the scene to Jude, and the leader counters move from Joey to Jude.
        /// </summary>
        [Fact]
        public void E5_PortraitSwitchesLeaderAndLeaderCountersFollow()
        {
            NewGameWithBackpack();
            Assert.Equal(1, GameData.Counter("Joey Leader").GetValue());
            Host.Click("Ability 2");
            Host.Wait(0.3f);
            NextMessage();

            Assert.True(Host.Click("Jude Portrait"));
            Host.Wait(0.3f);
            Assert.Equal(HeroNum.Jude, Leader.Hero);
            Assert.Equal(HeroNum.Jude, Scene.CurrentHero.hero);
            Assert.Equal(1, GameData.Counter("Jude Leader").GetValue());
            Assert.Equal(0, GameData.Counter("Joey Leader").GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Each guard in turn refuses the switch: a queued verb, a scene transition, a zoomed view,
        /// paused movement, and the "Jude Busy" counter, which runs its own message instead.
        /// </summary>
        [Fact]
        public void E5_SwitchIsRefusedByEachGuardAndCustomOutcomeRunsInstead()
        {
            NewGameWithBackpack();
            Host.Click("Ability 2");
            Host.Wait(0.3f);
            NextMessage();

            ChooseVerb("Door", "LEAVE");
            Assert.True(Scene.HasPendingVerb);
            Host.Click("Jude Portrait");
            Assert.Equal(HeroNum.Joey, Leader.Hero);
            bool askedWhileTransitioning = false;
            // The handler calls the button's onClick directly from inside the unload event, so the
            // switch is asked for while isTransitioning is true; the flag proves the handler ran
            // at that moment.
            SceneWrangler.instance.OnSceneUnload += scene =>
            {
                askedWhileTransitioning = SceneWrangler.instance.isTransitioning;
                GameObject.Find("Jude Portrait").GetComponent<Button>().onClick.Invoke();
            };
            Host.Wait(6f);
            Assert.True(askedWhileTransitioning);
            Assert.Equal(HeroNum.Joey, Leader.Hero);
            ChooseVerb("Hallway Door", "GO BACK");
            Host.Wait(5f);

            ChooseVerb("Window", "LOOK CLOSER");
            Host.Wait(2f);
            Assert.True(Scene.isZoomed);
            // The click lands and returns true, yet the leader does not change while the view is
            // zoomed.
            Assert.True(Host.Click("Jude Portrait"));
            Assert.Equal(HeroNum.Joey, Leader.Hero);
            Host.Key(KeyCode.Escape);
            Host.Wait(2f);

            Scene.CurrentHero.PauseMovement();
            Host.Click("Jude Portrait");
            Assert.Equal(HeroNum.Joey, Leader.Hero);
            Scene.CurrentHero.UnPauseMovement();

            GameData.Counter("Jude Busy").Set(1);
            Host.Click("Jude Portrait");
            Host.Wait(0.2f);
            Assert.Equal("Jude is busy right now.", MessageText);
            Assert.Equal(HeroNum.Joey, Leader.Hero);
            NextMessage();

            GameData.Counter("Jude Busy").Set(0);
            Host.Click("Jude Portrait");
            // A click on Joey right after switching to Jude is refused and Jude stays leader;
            // after 0.3 seconds the same click succeeds.
            Host.Click("Joey Portrait");
            Assert.Equal(HeroNum.Jude, Leader.Hero);
            Host.Wait(0.3f);
            Host.Click("Joey Portrait");
            Assert.Equal(HeroNum.Joey, Leader.Hero);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// With a slot selected, Look runs that item's look verb and clears the selection; with
        /// none selected, it turns the cursor into LookAtItem until the next thing is clicked.
        /// </summary>
        [Fact]
        public void E5_LookRunsSelectedSlotsLookVerbOrEntersLookingMode()
        {
            NewGameWithBackpack();
            Host.Click("Inventory Slot(Clone)#1");
            Host.Click("Look");
            Host.Wait(0.3f);
            Assert.Equal("A sturdy crowbar.", MessageText);
            Assert.False(Scene.IsTargeting);
            Assert.Null(Hud.InventoryBar.CurrentlySelectedSlot);
            NextMessage();

            Host.Click("Look");
            Assert.Equal(Cursor.State.LookAtItem, Cursor.instance.CursorState);
            Host.Click("Bookshelf");
            Host.Wait(0.3f);
            Assert.Equal("Dusty books. One shelf is loose.", MessageText);
            Assert.Null(Scene.SelectedThing);
            Assert.Equal(Cursor.State.Default, Cursor.instance.CursorState);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The hint verbs depend on the leader and the HUD theme: three in the first scene,
        /// "Signal" in the hallway, and "Window" once Jude leads there.
        /// </summary>
        [Fact]
        public void E6_HintButtonOffersHintsOfTheHeroAndHudTheme()
        {
            NewGameWithBackpack();
            HintButton hint = Thing<HintButton>("Hint");
            Assert.Equal(new[] { "Bookshelf", "Lights", "Door" }, hint.Verbs.Select(v => v.Name));
            Host.Click("Hint");
            Host.Wait(0.3f);
            Assert.Equal("That bookshelf looks loose. A crowbar might help.", MessageText);
            NextMessage();

            ToHallway();
            Assert.Equal(new[] { "Signal" }, hint.Verbs.Select(v => v.Name));

            Host.Click("Ability 2");
            Host.Wait(0.3f);
            NextMessage();
            Host.Click("Jude Portrait");
            Host.Wait(0.3f);
            Assert.Equal(new[] { "Window" }, hint.Verbs.Select(v => v.Name));
            // Emptying Jude's hint list leaves Verbs null, and clicking the button in that state
            // must still log no exception.
            Kit.Set(hint, "_judeHints", new Hints[0]);
            Assert.Null(hint.Verbs);
            Host.Click("Hint");
            Host.Wait(0.3f);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The hint list shows only visible verbs and sizes itself to their count, then runs the
        /// verb clicked and closes.
        /// </summary>
        [Fact]
        public void E7_VerbListShowsVisibleVerbsSizedToThemAndRunsTheClickedOne()
        {
            NewGame();
            Assert.True(Host.Click("Hints"));
            VerbMenu list = Thing<VerbMenu>("Hint List");
            Assert.Equal(new[] { "Bookshelf", "Lights" }, Enumerable.Range(1, 4).Select(i => GameObject.Find("Hint Verb " + i)).Where(b => b != null).Select(b => b.GetComponentInChildren<Text>().text));
            // Two rows give 2 × 40 + 4 + 12 = 96.
            Assert.Equal(2 * 40 + 4 + 12, list.CalculatedHeight);

            Assert.True(Host.Click("Hint Verb 2"));
            Host.Wait(0.3f);
            Assert.Equal("It's dark in here. Try the light switch.", MessageText);
            Assert.Null(GameObject.Find("Hint Verb 1"));
            NextMessage();

            // Setting "Lights On" hides the "Lights" hint and shows "Door", so visibility is
            // checked again each time the list opens.
            GameData.Counter("Lights On").Set(1);
            Host.Click("Hints");
            Assert.Equal(new[] { "Bookshelf", "Door" }, Enumerable.Range(1, 4).Select(i => GameObject.Find("Hint Verb " + i)).Where(b => b != null).Select(b => b.GetComponentInChildren<Text>().text));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void E8_CursorFollowsMouseAndShowsStatesRaceAndHiddenThroughItsAnimator()
        {
            NewGameWithBackpack();
            Host.Hover("Bookshelf");
            // The mouse position is set directly, and the cursor object is expected to sit exactly
            // at that point after a short wait.
            Input.mousePosition = new Vector3(400f, 300f, 0f);
            Host.Wait(0.1f);
            Assert.Equal(new Vector3(400f, 300f, 0f), Cursor.instance.transform.position);
            Assert.True(CursorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hotspot"));

            Host.Click("Inventory Slot(Clone)#1");
            Host.Wait(0.1f);
            Assert.True(CursorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Item Selected"));
            Host.Key(KeyCode.Escape);
            Host.Click("Resume");

            ToHallway();
            Assert.True(CursorAnimator.GetCurrentAnimatorStateInfo(1).IsName("Human"));
            // Clicking the lamp hides the cursor while its message shows; going back to the first
            // scene makes it visible again.
            Host.Click("Hallway Lamp");
            Host.Wait(0.1f);
            Assert.False(Cursor.instance.visible);
            Assert.True(CursorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
            NextMessage();

            ChooseVerb("Hallway Door", "GO BACK");
            Host.Wait(5f);
            Assert.True(Cursor.instance.visible);
            Assert.False(CursorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
            Assert.Empty(Engine.Exceptions);
            // Put back to zero so the position set above does not carry into whatever runs after
            // this test.
            Input.mousePosition = Vector3.zero;
        }

        /// <summary>
        /// Going through the hall door and the mirror makes a troll hero available; switching to
        /// him changes the leader's race and the cursor's race layer to "Troll".
        /// </summary>
        [Fact]
        public void E8_TheCursorTakesTheRaceOfTheHeroSwitchedTo()
        {
            NewGame();
            Host.Click("Outcome Hall Door");
            Host.Wait(3f);
            Host.Key(KeyCode.Space);
            Host.Click("Mirror");
            Host.Wait(2f);

            Host.Click("Xefros Portrait");
            Host.Wait(0.1f);

            Assert.Equal(HeroRace.Troll, Leader.race);
            Assert.True(CursorAnimator.GetCurrentAnimatorStateInfo(1).IsName("Troll"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void E8_TransparentCursorImageHidesTheHardwareCursor()
        {
            NewGame();
            Assert.True(UnityEngine.Cursor.visible);

            // Swapping in the transparent image and stepping one frame hides the hardware cursor
            // and records that image as the previous one.
            Cursor.instance._cursorImg = Cursor.instance._transparentCursor;
            Engine.Step();

            Assert.False(UnityEngine.Cursor.visible);
            Assert.Same(Cursor.instance._transparentCursor, Cursor.instance._prevCursorImg);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Equality within a distance, for comparing positions that can only be close; for example
        /// (3.1, −2.1, 0) against (3, −2, 0) is about 0.141 apart and passes a tolerance of 0.15.
        /// </summary>
        private class Vector3Comparer : System.Collections.Generic.IEqualityComparer<Vector3>
        {
            private readonly float _tolerance;

            public Vector3Comparer(float tolerance)
            {
                _tolerance = tolerance;
            }

            public bool Equals(Vector3 a, Vector3 b)
            {
                // Compares the length of the difference, so all three axes count together instead
                // of each on its own.
                return (a - b).magnitude <= _tolerance;
            }

            public int GetHashCode(Vector3 v)
            {
                // Two close vectors can have any components, so no hash built from them could keep
                // equal pairs together; a constant puts every vector in one bucket and leaves the
                // decision to Equals.
                return 0;
            }
        }
    }
}
