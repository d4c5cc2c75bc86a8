// Jobs B1-B6 (game data) played in the host's Data Room, A4 with an Episode 1 import, and the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using AdventureCore;
using AdventureHost;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Drives the running host the way a player would, clicking named spots mostly in the Data
    /// Room, then reads results back from the scene manager, the dynamic data manager, scene
    /// objects and the screen dump. The helpers below wrap the click-and-wait pattern. Nearly every
    /// fact ends by asserting that Engine.Exceptions is empty, so an error logged by any listener
    /// during the clicks also fails the fact.
    /// </summary>
    public class GameDataTests : HostTest
    {
        /// <summary>
        /// Every Data Room fact starts here, so each begins from fresh new-game values, for example
        /// Lamp Power 1 and Dial 0. The three-second wait lets the scene change finish before the
        /// active scene is checked.
        /// </summary>
        private static void EnterDataRoom()
        {
            NewGame();
            Assert.True(Host.Click("Data Room Door"));
            Host.Wait(3f);
            Assert.Equal(Scenes.DataRoom, SceneWrangler.instance.ActiveScene);
        }

        /// <summary>
        /// The spot name is the assertion message, so a failed click reports which spot was
        /// missing. The short wait lets the click's outcomes and counter events run before the
        /// caller reads anything.
        /// </summary>
        private static void Use(string spot)
        {
            Assert.True(Host.Click(spot), spot);
            Host.Wait(0.3f);
        }

        /// <summary>
        /// Looks the counter asset up by its name and reads its current value through the scene
        /// manager.
        /// </summary>
        private static int Value(string counter)
        {
            return AdventureCore.SceneManager.instance.GetCounterValue(GameData.Counter(counter));
        }

        /// <summary>
        /// Shortcut to the live parties, heroes and global counters that most assertions below
        /// inspect.
        /// </summary>
        private static DynamicDataManager Data
        {
            get { return GameManager.instance._dynamicDataManager; }
        }

        /// <summary>
        /// Collects each message shown while the HUD stays in its message state, pressing Space to
        /// advance after each read. The cap of 20 ends the loop if the box never closes. The
        /// 0.1-second wait comes before reading, so the text for that page is already set.
        /// </summary>
        private static List<string> ReadMessages()
        {
            List<string> seen = new List<string>();
            MessageBox box = Kit.Get<MessageBox>(GameManager.instance.Hud, "_messageBox");
            while (GameManager.instance.Hud.State == HudState.Message && seen.Count < 20)
            {
                Host.Wait(0.1f);
                seen.Add(box.Text);
                Host.Key(KeyCode.Space);
            }
            Host.Wait(0.2f);
            return seen;
        }

        /// <summary>
        /// Clicks the portrait named after the hero; for example, HeroNum.Jude gives "Jude
        /// Portrait". It then checks that the live party leader really changed. The waits on both
        /// sides let the switch settle.
        /// </summary>
        private static void SwitchTo(HeroNum hero)
        {
            Host.Wait(0.3f);
            Assert.True(Host.Click(hero + " Portrait"));
            Host.Wait(0.3f);
            Assert.Equal(hero, Data.CurrentParty.PartyLeader.Hero);
        }

        [Fact]
        public void B1_CountersClampWrapAndEveryChangeReachesOutcomesEventsTintAndMusic()
        {
            EnterDataRoom();
            // Reads the scene manager's private tint table. The hero sprite is expected to carry
            // the entry whose index equals Lamp Power, so it starts at tint[1].
            Color[] tint = Kit.Get<Color[]>(AdventureCore.SceneManager.instance, "_heroTint");
            SpriteRenderer hero = AdventureCore.SceneManager.instance.CurrentHero.SpriteTransform.GetComponent<SpriteRenderer>();
            Assert.Equal(tint[1], hero.color);

            // From 1, three ups and an overload leave Lamp Power at 3, so the upper bound holds.
            // The sprite follows with tint[3], and the two outcome counters each read 1.
            Use("Lamp Up");
            Use("Lamp Up");
            Use("Lamp Up");
            Use("Lamp Overload");
            Assert.Equal(3, Value("Lamp Power"));
            Assert.Equal(tint[3], hero.color);
            Assert.Equal((1, 1), (Value("Lamp Blazes"), Value("Lamp Hums")));
            // Four downs from 3 stop at 0; the last one is held by the lower bound.
            foreach (string spot in new[] { "Lamp Down", "Lamp Down", "Lamp Down", "Lamp Down" })
            {
                Use(spot);
            }
            Assert.Equal(0, Value("Lamp Power"));
            // Reset brings the counter back to its start value of 1, and Lamp Hums rises to 2. The
            // torch outcome stays at 0 until the crate adds a torch; after that, Lamp Up also
            // raises Lamp Brightened By Torch.
            Use("Lamp Reset");
            Assert.Equal(1, Value("Lamp Power"));
            Assert.Equal((1, 2, 0), (Value("Lamp Blazes"), Value("Lamp Hums"), Value("Lamp Brightened By Torch")));
            Use("Supply Crate");
            Use("Lamp Up");
            Assert.Equal(1, Value("Lamp Brightened By Torch"));

            // Dial wraps instead of clamping: back from 0 gives 3, and turn from 3 gives 0. Both
            // moves count as clicks, and each end of the wrap fires its own outcome once.
            Use("Dial Back");
            Assert.Equal(3, Value("Dial"));
            Use("Dial Turn");
            Assert.Equal(0, Value("Dial"));
            Assert.Equal((2, 1, 1), (Value("Dial Clicks"), Value("Dial Home"), Value("Dial Chimes")));

            // Courage is kept per hero: it lives in the leader's counter manager and is absent
            // from the global one.
            Use("Gather Courage");
            CounterData courage = GameData.Counter("Courage");
            Assert.Equal(1, Data.CurrentParty.PartyLeader.CounterManager.GetCounterValue(courage));
            Assert.DoesNotContain(courage, Data.CounterManager.GetCounters());

            // The half-second wait gives the music time to reach zero volume before the first
            // active source is read.
            Use("Music Off");
            Host.Wait(0.5f);
            Assert.Equal(0f, GameManager.instance.MusicManager.ActiveSources[0].volume);
            // The readout shows Lamp Power 2, from reset to 1 plus one Lamp Up after the crate,
            // along with the dial and courage values set above.
            Use("Loose Wire");
            Assert.Contains("Lamp Power 2 | Dial 0 | Courage 1", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B1_CounterManagerSendsChangeFlagsOnlyForRealChanges()
        {
            EnterDataRoom();
            CounterData clamped = GameData.Counter("Lamp Power");
            CounterData wrapping = GameData.Counter("Dial");
            List<CounterChangedType> sent = new List<CounterChangedType>();
            // Replaces the scene manager's private event lists for both counters with six records,
            // one per flag. Each record appends its own flag when invoked, so sent holds exactly
            // the flags the counter manager raised.
            Dictionary<CounterData, List<CounterChangeEvent>> events = Kit.Get<Dictionary<CounterData, List<CounterChangeEvent>>>(AdventureCore.SceneManager.instance, "_counterChangeEventDict");
            foreach (CounterData counter in new[] { clamped, wrapping })
            {
                events[counter] = new List<CounterChangeEvent>();
                foreach (CounterChangedType flag in new[] { CounterChangedType.Changed, CounterChangedType.Incremented, CounterChangedType.Decremented, CounterChangedType.EqualsMin, CounterChangedType.EqualsMax, CounterChangedType.Equals })
                {
                    CounterChangeEvent record = new CounterChangeEvent { Counter = counter, ChangeType = flag, Event = new UnityEngine.Events.UnityEvent() };
                    record.Event.AddListener(() => sent.Add(flag));
                    events[counter].Add(record);
                }
            }
            // Clears the log, runs one change, and ORs the recorded flags together. The seed of 0
            // means a change that raises nothing returns 0.
            CounterChangedType Sent(System.Action change)
            {
                sent.Clear();
                change();
                return sent.Aggregate((CounterChangedType)0, (all, flag) => all | flag);
            }

            // Lamp Power goes 1→2, then 2→3, which adds EqualsMax. A third increment stays at 3
            // and raises nothing. Set(7) clamps to 3, also unchanged, so nothing is raised.
            // Set(-4) clamps to 0 and raises Changed with EqualsMin, but not Decremented.
            Assert.Equal(CounterChangedType.Changed | CounterChangedType.Incremented, Sent(clamped.Increment));
            Assert.Equal(CounterChangedType.Changed | CounterChangedType.Incremented | CounterChangedType.EqualsMax, Sent(clamped.Increment));
            Assert.Equal((CounterChangedType)0, Sent(clamped.Increment));
            Assert.Equal((CounterChangedType)0, Sent(() => clamped.Set(7)));
            Assert.Equal(CounterChangedType.Changed | CounterChangedType.EqualsMin, Sent(() => clamped.Set(-4)));
            Assert.Equal(0, clamped.GetValue());
            // Reset from 0 back to 1 is reported as an increment.
            Assert.Equal(CounterChangedType.Changed | CounterChangedType.Incremented, Sent(clamped.Reset));
            Assert.Equal(1, clamped.GetValue());
            // A wrap reports only the direction of the step. Decrementing 0 to 3 raises no
            // EqualsMax, and incrementing 3 to 0 raises no EqualsMin.
            Assert.Equal(CounterChangedType.Changed | CounterChangedType.Decremented, Sent(wrapping.Decrement));
            Assert.Equal(3, wrapping.GetValue());
            Assert.Equal(CounterChangedType.Changed | CounterChangedType.Incremented, Sent(wrapping.Increment));
            Assert.Equal(0, wrapping.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B2_ListenersReactToTheirCountersInTheRoom()
        {
            EnterDataRoom();
            // Four glow images and four dial faces, indexed by counter value; the one matching the
            // value is opaque.
            Image[] glow = Enumerable.Range(0, 4).Select(i => GameObject.Find("Lamp Glow " + i).GetComponent<Image>()).ToArray();
            SpriteRenderer[] face = Enumerable.Range(0, 4).Select(i => GameObject.Find("Dial Face " + i).GetComponent<SpriteRenderer>()).ToArray();
            Animator figure = GameObject.Find("Lamp Figure").GetComponent<Animator>();
            Animator puppet = GameObject.Find("Dial Puppet").GetComponent<Animator>();
            AudioSource speaker = GameObject.Find("Dial Speaker").GetComponent<AudioSource>();
            Interactable cat = GameObject.Find("Sleepy Cat").GetComponent<Interactable>();
            RuntimeAnimatorController puppetDefault = puppet.runtimeAnimatorController;
            // Starting state for Lamp Power 1 and Dial 0: glow 1 and face 0 shown, Power 1 on the
            // figure, a silent speaker and a disabled cat.
            Assert.True(glow[1].color.a > 0.9f && glow[2].color.a == 0f);
            Assert.Equal(1f, face[0].color.a);
            Assert.Equal(1, figure.GetInteger("Power"));
            Assert.False(speaker.isPlaying);
            Assert.False(cat.enabled);

            // After Lamp Up the lamp is at 2. After Dial Turn the dial is at 1, and the speaker
            // starts playing on that change.
            Use("Lamp Up");
            Use("Dial Turn");
            Assert.True(speaker.isPlaying);
            Use("Gather Courage");
            Use("Flip B");
            Use("Cat Bell");
            // The 0.9 and 0.1 thresholds allow for alpha that has not finished moving after the
            // half-second wait.
            Host.Wait(0.5f);
            Assert.True(glow[2].color.a > 0.9f && glow[1].color.a < 0.1f);
            Assert.True(face[1].color.a > 0.9f && face[0].color.a < 0.1f);
            Assert.Equal((2, 1, true), (figure.GetInteger("Power"), figure.GetInteger("Dial"), figure.GetBool("Brave")));
            // Dial 1 swaps in the happy controller. Dial Back to 0 is later expected to restore
            // the very same original controller object, not a copy.
            Assert.Equal("Dial Puppet Happy", puppet.runtimeAnimatorController.name);
            // Flip B alone gives 2 and Flip A then gives 3. The cat is checked as enabled once
            // both switches are set and the bell has been rung.
            Assert.Equal(2, Value("Switch Bits"));
            Use("Flip A");
            Assert.Equal(3, Value("Switch Bits"));
            Assert.True(cat.enabled);
            Use("Dial Back");
            Assert.Same(puppetDefault, puppet.runtimeAnimatorController);

            // Turning the shade off and on must reapply its colour for the current counter values
            // when it is enabled again.
            Image shade = GameObject.Find("Lamp Shade").GetComponent<Image>();
            shade.gameObject.SetActive(false);
            shade.gameObject.SetActive(true);
            Assert.Equal(new Color(1f, 0.6f, 0f), shade.color);

            // The crate supplies the torch and the tome teaches Telekinesis. Lighting and charging
            // them should swap both icons, which the screen dump reports.
            Use("Supply Crate");
            Use("Psionic Tome");
            Use("Light Torch");
            Use("Charge Telekinesis");
            string screen = Host.Screen();
            Assert.Contains("image Icon: Torch Lit colour", screen);
            Assert.Contains("image Icon: Telekinesis Charged colour", screen);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B3_OldDoorShowsTheMessagesWhoseConditionsHold()
        {
            EnterDataRoom();
            // The torch plus a lamp at 3 make the condition-gated lines appear. The lists are
            // compared after sorting, because only which messages appear is checked, not their
            // order.
            Use("Supply Crate");
            Use("Lamp Up");
            Use("Lamp Up");

            Use("Old Door");
            List<string> seen = ReadMessages();

            Assert.Equal(new[] { "Light spills under the door.", "You could climb over it.", "The lock ignores you.", "The lamp shows a keyhole.", "Joey's room is behind you.", "A plaque reads DATA ROOM." }.OrderBy(m => m), seen.OrderBy(m => m));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B3_ItemAndAbilityTestsCheckTheLeaderOrTheWholeParty()
        {
            EnterDataRoom();
            // Jude joins and gets the only rope, while Joey, the leader, learns Telekinesis and
            // holds no items, because no crate was opened.
            Use("Call Jude");
            Data.AddItems(new[] { GameData.Item("Rope") }, HeroNum.Jude);
            Use("Psionic Tome");
            ItemData rope = GameData.Item("Rope");
            ItemData torch = GameData.Item("Torch");
            AbilityData telekinesis = GameData.Ability("Telekinesis");
            // Builds a condition with one private field set by name, then picks whether only the
            // leader or the whole party is checked.
            bool Holds(bool leaderOnly, string field, object value)
            {
                Condition condition = Kit.Set(Kit.Condition(), field, value);
                condition.CheckPartyLeaderOnly = leaderOnly;
                return condition.IsSatisfied;
            }

            // One-of-rope-or-torch fails for Joey alone but passes for the party through Jude's
            // rope. All-of fails both ways because nobody has a torch. Must-not-have-rope passes
            // for Joey alone and fails once Jude counts.
            Assert.Equal((false, true), (Holds(true, "_requiresOneOfTheseItems", new[] { rope, torch }), Holds(false, "_requiresOneOfTheseItems", new[] { rope, torch })));
            Assert.Equal((false, false), (Holds(true, "_requiresAllOfTheseItems", new[] { rope, torch }), Holds(false, "_requiresAllOfTheseItems", new[] { rope, torch })));
            Assert.Equal((true, false), (Holds(true, "_mustNotHaveTheseItems", new[] { rope }), Holds(false, "_mustNotHaveTheseItems", new[] { rope })));
            // Joey has Telekinesis, so must-have passes and must-not fails. Nobody has Chirpbox,
            // so across the party must-have fails and must-not passes.
            Assert.Equal((true, false), (Holds(true, "_mustHaveTheseAbilities", new[] { telekinesis }), Holds(true, "_mustNotHaveTheseAbilities", new[] { telekinesis })));
            Assert.Equal((false, true), (Holds(false, "_mustHaveTheseAbilities", new[] { GameData.Ability("Chirpbox") }), Holds(false, "_mustNotHaveTheseAbilities", new[] { GameData.Ability("Chirpbox") })));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B3_CounterTestsCompareEachWayAndFailWithoutACounter()
        {
            EnterDataRoom();
            Use("Gather Courage");
            // A null counter name builds a CounterTest with no counter at all.
            bool Test(string counter, ComparisonOp op, int value)
            {
                return Kit.Condition(new CounterTest(counter == null ? null : GameData.Counter(counter), op, value)).IsSatisfied;
            }

            // Each operator is checked once on a passing side and once on a failing side, against
            // Lamp Power 1 and the leader's Courage 1.
            Assert.Equal((true, false), (Test("Lamp Power", ComparisonOp.Equals, 1), Test("Lamp Power", ComparisonOp.Equals, 2)));
            Assert.Equal((true, false), (Test("Lamp Power", ComparisonOp.DoesNotEqual, 2), Test("Lamp Power", ComparisonOp.DoesNotEqual, 1)));
            Assert.Equal((true, false), (Test("Lamp Power", ComparisonOp.LessThan, 2), Test("Lamp Power", ComparisonOp.LessThan, 1)));
            Assert.Equal((true, false), (Test("Courage", ComparisonOp.GreaterThan, 0), Test("Courage", ComparisonOp.GreaterThan, 1)));
            Assert.False(Test(null, ComparisonOp.Equals, 0));
            // A condition made with the constructor is checked live and against a frozen copy of
            // the current data. The per-hero Courage must be read correctly in both.
            Condition built = new Condition(new CounterTest(GameData.Counter("Courage"), ComparisonOp.GreaterThan, 0));
            CrystalGameState state = new CrystalGameState();
            Data.FreezeGameState(ref state);
            Assert.True(built.IsSatisfied && built.IsSatisfiedInGameState(state));
        }

        [Fact]
        public void B3_HeroSceneTargetAltTitleAndNeverTestsDecideBothWays()
        {
            EnterDataRoom();
            TargetId door = Kit.Asset<TargetId>("Door Target");
            // The fields come in name and value pairs that Kit.Set applies to a fresh condition.
            bool Holds(params object[] fields)
            {
                return Kit.Set(Kit.Condition(), fields).IsSatisfied;
            }

            Assert.Equal((true, false), (Holds("MustBeHero", HeroNum.Joey), Holds("MustBeHero", HeroNum.Jude)));
            // EnterDataRoom arrives from FirstScene, so that is the last scene and the Data Room
            // is the current one.
            Assert.Equal((true, false), (Holds("LastScene", Scenes.FirstScene), Holds("LastScene", Scenes.StartMenu)));
            Assert.Equal((true, false), (Holds("CurrentScene", Scenes.DataRoom), Holds("CurrentScene", Scenes.FirstScene)));
            // Targeting checks read the scene manager's last target, so setting it to the door and
            // then to null flips both tests.
            AdventureCore.SceneManager.instance.LastTargetId = door;
            Assert.Equal((true, false), (Holds("MustHaveTargetedObjs", new List<TargetId> { door }), Holds("MustNotHaveTargetedObjs", new List<TargetId> { door })));
            AdventureCore.SceneManager.instance.LastTargetId = null;
            Assert.Equal((false, true), (Holds("MustHaveTargetedObjs", new List<TargetId> { door }), Holds("MustNotHaveTargetedObjs", new List<TargetId> { door })));
            // The alt-title option starts off, so only the inactive test holds until the option is
            // switched on.
            Assert.Equal((false, true), (Holds("AltTitleActive", true), Holds("AltTitleInactive", true)));
            GameManager.instance._saveManager.Options.altTitle = true;
            Assert.Equal((true, false), (Holds("AltTitleActive", true), Holds("AltTitleInactive", true)));
            Assert.False(Holds("_never", true));
        }

        [Fact]
        public void B3_IsSatisfiedInGameStateReadsASavedFile()
        {
            EnterDataRoom();
            // Crate, tome and lamp set the state that the save captures. The rope and Telekinesis
            // are removed afterwards, so live checks would now disagree with the parsed file.
            Use("Supply Crate");
            Use("Psionic Tome");
            Use("Lamp Up");
            GameManager.instance._saveManager.SaveGame("Data Check", Data, false);
            CrystalGameState saved = GameManager.instance._saveManager.GetParsedFiles("Data Check", false);
            Use("Drop Rope");
            Use("Forget Telekinesis");
            bool Holds(params object[] fields)
            {
                // Conditions are checked only against the parsed save, never against the live
                // data.
                return Kit.Set(Kit.Condition(), fields).IsSatisfiedInGameState(saved);
            }

            // An item whose Guid does not appear in the save counts as not held.
            Assert.Equal((true, false), (Holds("_requiresOneOfTheseItems", new[] { GameData.Item("Rope") }), Holds("_requiresOneOfTheseItems", new[] { Kit.Asset<ItemData>("Ghost Item", "Guid", "ghost") })));
            Assert.Equal((true, false), (Holds("_requiresAllOfTheseItems", new[] { GameData.Item("Rope"), GameData.Item("Torch") }), Holds("_mustNotHaveTheseItems", new[] { GameData.Item("Rope") })));
            Assert.Equal((true, false), (Holds("_mustHaveTheseAbilities", new[] { GameData.Ability("Telekinesis") }), Holds("_mustNotHaveTheseAbilities", new[] { GameData.Ability("Telekinesis") })));
            Assert.False(Holds("_never", true));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B4_ItemsAbilitiesAndDevicesChangeTheLeaderAndTheHud()
        {
            EnterDataRoom();
            // The crate adds four items in this order and plays the item-added sound, and the HUD
            // shows one slot per item.
            Use("Supply Crate");
            LiveHeroData joey = Data.CurrentParty.PartyLeader;
            Assert.Equal(new[] { "Rope", "Torch", "Ep1 Keepsake", "Flashlight" }, joey.Inventory.Select(r => r.Data.name));
            Assert.True(GameManager.instance.AudioSourceManager.SoundIsPlaying(Kit.Get<AudioClip>(GameManager.instance, "itemAddedSound")));
            Assert.Equal(4, GameManager.instance.Hud.InventoryBar.GetComponentsInChildren<InventorySlot>().Length);
            // A second rope stacks onto the first slot instead of opening a new one, and the slot
            // shows its quantity.
            Use("Rope Coil");
            Assert.Equal(2, joey.Inventory[0].Quantity);
            Assert.Contains("Quantity: 2", Host.Screen());
            Use("Psionic Tome");
            // The device also places an icon clone in the scene, which Return Chirpbox must
            // destroy.
            Use("Chirpbox Shelf");
            Assert.Equal(("Telekinesis", "Chirpbox"), (joey.Abilities.Single().name, joey.Devices.Single().name));
            Assert.NotNull(GameObject.Find("Chirpbox Icon(Clone)"));

            // Jude leads during the second Rope Coil click, yet Jude ends with an empty inventory
            // and Joey's rope falls from 2 to 1 after one drop.
            Use("Call Jude");
            SwitchTo(HeroNum.Jude);
            Use("Rope Coil");
            SwitchTo(HeroNum.Joey);
            Use("Drop Rope");
            Use("Forget Telekinesis");
            Use("Return Chirpbox");
            LiveHeroData jude = Data.CurrentParty.Followers.Single();
            Assert.Equal((1, 0), (joey.Inventory.Single(r => r.Data.name == "Rope").Quantity, jude.Inventory.Count));
            Assert.Empty(joey.Abilities);
            Assert.Empty(joey.Devices);
            Assert.Null(GameObject.Find("Chirpbox Icon(Clone)"));
            Assert.DoesNotContain("Quantity: 2", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B5_NamesShowInMessagesAndTheNameEntryDialogStoresThem()
        {
            EnterDataRoom();
            // Before renaming, the note shows the default lusus name in both places.
            Use("Note From Lusus");
            Assert.Equal(new[] { "A note in Bec Noir's scrawl: COME HOME SOON, LOVE Bec Noir." }, ReadMessages());

            Use("Lusus Portrait");
            Assert.Equal(HudState.Dialog, GameManager.instance.Hud.State);
            // Saving the typed name closes and destroys the dialog, returns the HUD to exploring
            // and raises Lusus Named to 1, after which the note uses the new name.
            Assert.True(Host.Click("Name Field"));
            GameObject.Find("Name Field").GetComponent<InputField>().TypeText("Pupa Pan");
            Assert.True(Host.Click("Save Name"));
            Host.Wait(0.2f);
            Assert.Null(GameObject.Find("Name Input Dialog(Clone)"));
            Assert.Equal((HudState.Explore, 1), (GameManager.instance.Hud.State, Value("Lusus Named")));
            Use("Note From Lusus");
            Assert.Equal(new[] { "A note in Pupa Pan's scrawl: COME HOME SOON, LOVE Pupa Pan." }, ReadMessages());

            // Escape after typing still stores the typed name and raises the counter again, as the
            // screen readout shows.
            Use("Lusus Portrait");
            GameObject.Find("Name Field").GetComponent<InputField>().TypeText("Fluffy");
            Host.Key(KeyCode.Escape);
            Host.Wait(0.2f);
            Assert.Contains("Lusus: Fluffy | Lusus Named 2", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B5_ParsingLeavesTheCallersLinesAndFollowsRenames()
        {
            NewGame();
            string[] lines = { "{lusus} waits.", "No name here." };

            // ParseSpecialCharacters returns new lines and leaves the caller's array unchanged; a
            // later rename shows up on the next parse.
            Assert.Equal(new[] { "Bec Noir waits.", "No name here." }, GameManager.instance.ParseSpecialCharacters(lines));
            GameData.Named("Lusus").Set("Pupa Pan");
            Assert.Equal(new[] { "Pupa Pan waits.", "No name here." }, GameManager.instance.ParseSpecialCharacters(lines));
            Assert.Equal("{lusus} waits.", lines[0]);
            // A named thing built outside the game data can be changed, but its placeholder is
            // still left unreplaced in the parsed text.
            Data.ChangeNamedThingValue(Kit.Asset<NamedThing>("Unknown Thing", "ReplacementString", "{nobody}"), "X");
            Assert.Equal("{nobody} and Pupa Pan", GameManager.instance.ParseSpecialCharacters("{nobody} and {lusus}"));
        }

        [Fact]
        public void B6_UnlockSwitchAddAndRemoveKeepDataHudAndSceneInStep()
        {
            EnterDataRoom();
            Button judePortrait = GameObject.Find("Jude Portrait").GetComponent<Button>();
            Button xefrosPortrait = GameObject.Find("Xefros Portrait").GetComponent<Button>();
            // Jude's portrait cannot be pressed until Jude is unlocked by joining.
            Assert.False(judePortrait.interactable);

            Use("Call Jude");
            AdventureCore.SceneManager scene = AdventureCore.SceneManager.instance;
            // The scene party lists members other than the current hero, so it holds only Jude,
            // while the data keeps Jude as a follower. This leaves two parties in total.
            Assert.Equal(HeroNum.Jude, scene.CurrentParty.PartyMembers.Single().hero);
            Assert.Equal(HeroNum.Jude, Data.CurrentParty.Followers.Single().Hero);
            Assert.Equal(2, Data.Parties.Length);
            Assert.True(judePortrait.interactable);

            // After the switch the two swap places in the scene, and the follower record keeps the
            // room it is in.
            SwitchTo(HeroNum.Jude);
            Assert.Equal((HeroNum.Jude, HeroNum.Joey), (scene.CurrentHero.hero, scene.CurrentParty.PartyMembers.Single().hero));
            Assert.Equal(Scenes.DataRoom, Data.CurrentParty.Followers.Single().Scene);
            Use("Unlock Xefros");
            Assert.True(xefrosPortrait.interactable && Data.GetHero((int)HeroNum.Xefros).Unlocked);
            SwitchTo(HeroNum.Joey);
            // Switching back to Joey checks that the portrait animator flags slot 2 as available
            // after the unlock.
            Assert.True(GameObject.Find("Hero Portraits").GetComponent<Animator>().GetBool("2Available"));
            SwitchTo(HeroNum.Jude);
            Use("Lock Xefros");
            Assert.False(xefrosPortrait.interactable || Data.GetHero((int)HeroNum.Xefros).Unlocked);
            // Dismissing Jude while Jude leads leaves Jude as the current hero.
            Use("Dismiss Jude");
            Assert.Equal(HeroNum.Jude, scene.CurrentHero.hero);

            SwitchTo(HeroNum.Joey);
            // Dismissed from Joey's party, Jude leads a party of their own in the scene and is
            // locked again.
            Use("Dismiss Jude");
            Assert.Empty(scene.CurrentParty.PartyMembers);
            Assert.Equal(HeroNum.Jude, scene.OtherParties.Single().Leader.hero);
            Assert.False(Data.GetHero((int)HeroNum.Jude).Unlocked || judePortrait.interactable);
            Assert.Contains("Party: Joey | others: Xefros locked, Jude locked", Host.Screen());
            // Removing HeroNum.None is followed by a party count of 3 and no logged exception.
            Data.RemoveFollower(HeroNum.None);
            Assert.Equal(3, Data.Parties.Length);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B6_AHeroFrozenAndMeltedBackKeepsItsItemsAndTheFrozenCopyStaysPut()
        {
            EnterDataRoom();
            Use("Supply Crate");
            LiveHeroData joey = Data.CurrentParty.PartyLeader;
            StaticDataManager catalogs = GameManager.instance._staticDataManager;
            CrystalHeroData frozen = new CrystalHeroData();
            // Freezing copies the inventory at that moment: the later Rope Coil raises the live
            // stack but leaves the frozen quantity at 1.
            joey.FreezeHero(frozen);
            Use("Rope Coil");
            Assert.Equal(1, frozen.Inventory[0].Quantity);
            // Melting with the static catalogs brings back the same four items in the same order.
            joey.MeltHero(frozen, catalogs._counterCatalog, catalogs._itemCatalog, catalogs._abilityCatalog);
            Assert.Equal(new[] { "Rope", "Torch", "Ep1 Keepsake", "Flashlight" }, joey.Inventory.Select(r => r.Data.name));
        }

        [Fact]
        public void B2_AnIconSwapWithoutACounterLeavesTheOtherSwapsRegistered()
        {
            EnterDataRoom();
            // The object starts inactive so the component and its private swap list are in place
            // before Unity enables it. The first swap has no counter.
            GameObject go = new GameObject("Loose Swapper");
            go.SetActive(false);
            CounterIconSwapper swapper = Kit.Add<CounterIconSwapper>(go, "_counterSwaps", new[] { new CounterAbilitySwap(), new CounterAbilitySwap { Counter = GameData.Counter("Torch Lit") } });
            // Enabling registers the swaps. The counter of the second swap must still be
            // registered even though the first swap has none.
            go.SetActive(true);
            Assert.Contains(GameData.Counter("Torch Lit"), swapper.Counters);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B2_TheCatFollowsItsCounterAgainAfterBeingDisabledAndEnabled()
        {
            EnterDataRoom();
            GameObject cat = GameObject.Find("Sleepy Cat");
            // The cat goes through a full disable and enable before the bell rings, and its
            // Interactable must still follow the counter afterwards.
            cat.SetActive(false);
            Host.Wait(0.1f);
            cat.SetActive(true);
            Use("Cat Bell");
            Assert.True(cat.GetComponent<Interactable>().enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B6_ClearingAPartyKeepsItsFollowersAndFillsEmptySlots()
        {
            // Built without the running game. One slot holds a real follower and the other is
            // null.
            LiveHeroData follower = new LiveHeroData { Unlocked = true };
            LivePartyData party = new LivePartyData { Followers = new[] { follower, null } };

            // ClearData keeps the existing follower object but resets it, and it fills the null
            // slot with a new object.
            party.ClearData();

            Assert.Same(follower, party.Followers[0]);
            Assert.False(follower.Unlocked);
            Assert.NotNull(party.Followers[1]);
        }

        // A finished Episode 1 save: the keepsake held by the hero at heroIndex, the given values and lusus name, the final scene when finished.
        private void WriteEp1Save(string name, bool finished, int chahutBeaten, int heroIndex, string lusus)
        {
            // The keepsake entry is cut from wherever the base save puts it, then inserted at the
            // start of the inventory of hero number heroIndex. For heroIndex 2, the loop stops
            // just past the third "Inventory":[ opening, and each search begins where the previous
            // one ended.
            string text = GameData.Ep1Save(1, chahutBeaten, lusus);
            string keepsake = "{\"Guid\":\"" + GameData.Ep1Guid("Keepsake") + "\",\"Quantity\":1}";
            text = text.Replace(keepsake, "");
            int at = 0;
            for (int i = 0; i <= heroIndex; i++)
            {
                at = text.IndexOf("\"Inventory\":[", at) + "\"Inventory\":[".Length;
            }
            text = text.Insert(at, keepsake);
            // An unfinished run swaps the final-scene text for a different scene text, so the save
            // no longer reads as finished.
            if (!finished)
            {
                text = text.Replace("218.5 XEF Backyard 2", "204 XEF Hive");
            }
            // The saves folder sits under the parent of DataPath and is created if absent. The
            // text is written as gzip-compressed UTF-8, and the inner using disposes the gzip
            // stream before the file, so the compressed data is flushed.
            string folder = Directory.CreateDirectory(Path.Combine(Directory.GetParent(DataPath).FullName, "Hiveswap Episode 1", "Saves")).FullName;
            using (FileStream file = File.Create(Path.Combine(folder, name + ".sav")))
            using (GZipStream gzip = new GZipStream(file, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void A4_NewGameAcceptImportsAFinishedEpisode1Save()
        {
            // One finished save, with three Chahut wins, the keepsake on hero 2 and a set lusus
            // name, and one unfinished save with different values. Only the finished one should be
            // offered.
            WriteEp1Save("Finished Run", true, 3, 2, "Pupa Pan");
            WriteEp1Save("Unfinished Run", false, 1, 0, "Nobody");
            Host.Start();

            Assert.True(Host.Click("New Game"));
            Host.Wait(0.5f);
            Assert.True(Host.Click("Accept"));
            Host.Wait(0.5f);
            string screen = Host.Screen();
            Assert.Contains("Finished Run", screen);
            Assert.DoesNotContain("Unfinished Run", screen);
            Assert.True(Host.Click("Entry: Finished Run"));
            Assert.True(Host.Click("Load Save"));
            Host.Wait(3f);

            // Loading starts in FirstScene with Joey. It carries over the finished flag and the
            // Chahut count, and it leaves the default-save counter at 0.
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.Equal(HeroNum.Joey, AdventureCore.SceneManager.instance.CurrentHero.hero);
            Assert.Equal((1, 3, 0), (GameData.Counter("Ep1 Finished").GetValue(), GameData.Counter("Ep1 Chahut Beaten").GetValue(), GameData.Counter("Loaded Default Act 1 Save").GetValue()));
            // The keepsake must arrive on hero 2, where the save put it, and not on hero 0.
            Assert.Contains(Data.GetHero(2).Inventory, r => r.Data == GameData.Item("Ep1 Keepsake"));
            Assert.DoesNotContain(Data.GetHero(0).Inventory, r => r.Data == GameData.Item("Ep1 Keepsake"));
            Assert.Equal("Pupa Pan", GameManager.instance.ParseSpecialCharacters("{lusus}"));
            // The import also sets the Steam achievement, which is read back through Steamworks.
            SteamUserStats.GetAchievement("IMPORT_ACT_1_SAVE", out bool achieved);
            Assert.True(achieved);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A4_CounterValuesAreReadAsDigitsFromAnEpisode1Save()
        {
            NewGame();
            CounterData chahut = GameData.Counter("Ep1 Chahut Beaten");
            // The Episode 1 Guid is replaced with this counter's Guid, so the counter lookup finds
            // the value 3 written in the text.
            string text = GameData.Ep1Save(1, 3, "Pupa Pan").Replace(GameData.Ep1Guid("Chahut Beaten"), chahut.Guid);

            Assert.Equal(3, SaveManager.GetCounterValueFromFile(text, chahut));
            // A counter whose Guid is not in the text reads as 0.
            Assert.Equal(0, SaveManager.GetCounterValueFromFile(text, GameData.Counter("Lamp Power")));
            // Applying the value from the text writes the read digits into the live counter.
            SaveManager.SetCounterValueFromFile(text, chahut);
            Assert.Equal(3, chahut.GetValue());
        }
    }
}
