// The "Data Room" (jobs B1-B6): hotspots that change counters, items, heroes and names, the counter listeners that react, a readout, and its door in the first scene.
using System.Collections;
using System.Linq;
using AdventureCore;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Shared by the scene change at the first scene's door and by the Old Door's CurrentScene
        /// test, so both compare against the same text.
        /// </summary>
        public const string DataRoom = "Data Room";

        /// <summary>
        /// Places the entry hotspot at (-4, -2) in the environment it is given. Using it runs one
        /// outcome whose only action changes the scene to DataRoom.
        /// </summary>
        static void BuildDataRoomDoor(Transform environment)
        {
            Kit.Hotspot(Kit.Point("Data Room Door", environment, -4f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("To The Data Room", false, Kit.OutcomeNode("To The Data Room", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", DataRoom)))));
        }

        /// <summary>
        /// Builds the whole room in order: a grid of single-action hotspots, two doors, and the Old
        /// Door with one conditional node per condition field. It then adds counter-driven visuals
        /// and sounds on an overlay canvas and in the environment, and the cat. Last, it sets the
        /// scene manager's counter reactions, hero tint and spawn point.
        /// </summary>
        static void BuildDataRoom()
        {
            // The manager component is created first but only configured at the end. By then the
            // environment, the extents and every counter it refers to already exist.
            AdventureCore.SceneManager sceneManager = Kit.Go("Scene Manager").AddComponent<AdventureCore.SceneManager>();
            GameObject environment = Kit.Go("Environment");
            GameObject entrance = Kit.Point("Data Room Entrance", environment.transform, -3f, -2f);
            Kit.Point("Jude Spot", environment.transform, -1f, -2f);
            CameraExtents extents = SceneExtents(environment.transform);

            // These lookups are held once and reused by the door tests, the switchers and the
            // scene manager setup further down.
            CounterData lamp = GameData.Counter("Lamp Power");
            CounterData dial = GameData.Counter("Dial");
            CounterData courage = GameData.Counter("Courage");
            ItemData torch = GameData.Item("Torch");
            ItemData rope = GameData.Item("Rope");
            AbilityData telekinesis = GameData.Ability("Telekinesis");
            AbilityData chirpbox = GameData.Ability("Chirpbox");
            // Count of hotspots already placed by Spot. It picks the grid cell for each new
            // hotspot.
            int spots = 0;
            void Spot(string name, params OutcomeActionBase[] actions)
            {
                // Cells run eight to a row, 2 units apart, starting at x = -8; each row sits 1.5
                // units below the last, starting at y = 4. The ninth spot (spots = 8) lands at
                // (-8, 2.5), and the 28th and last (spots = 27) at (-2, -0.5).
                Kit.Hotspot(Kit.Point(name, environment.transform, -8f + 2f * (spots % 8), 4f - 1.5f * (spots / 8)), true, Kit.Verb("Use", Kit.OutcomeCanvas(name, false, Kit.OutcomeNode(name, 0f, null,
                    actions))));
                // Incremented only after placement, so the first spot takes cell 0.
                spots++;
            }
            OutcomeActionCounters Change(string counter, CounterChangeType type, int value = 0)
            {
                // A null name is passed on as a null counter instead of being looked up; Loose
                // Wire relies on this. Increment, Decrement and Reset calls leave value at its
                // default of 0.
                return OutcomeData.Counters(OutcomeData.Change(counter == null ? null : GameData.Counter(counter), type, value));
            }
            OutcomeActionInventory Pack(ItemData[] add = null, ItemData[] remove = null, AbilityData[] learn = null, AbilityData[] forget = null, AbilityData[] take = null, AbilityData[] drop = null)
            {
                // Each argument fills one named list field and the others stay null. take and drop
                // fill the device lists, which is how the Chirpbox ability is handed over as a
                // device.
                return Kit.Asset<OutcomeActionInventory>("Inventory", "ItemsToAdd", add, "ItemsToRemove", remove,
                    "AbilitiesToAdd", learn, "AbilitiesToRemove", forget, "DevicesToAdd", take, "DevicesToRemove", drop);
            }
            OutcomeActionChangeHero Heroes(params object[] fields)
            {
                // fields alternates field names and values. The party fields take the HeroNum
                // itself, while UnlockHero and DisableHero are given its int value.
                return Kit.Asset<OutcomeActionChangeHero>("Change Heroes", fields);
            }

            // Each hotspot below has a single Use verb whose outcome runs one action. The lamp,
            // dial, courage and switch counters they change are the ones the switchers, listeners
            // and readout further down watch.
            Spot("Lamp Up", Change("Lamp Power", CounterChangeType.Increment));
            Spot("Lamp Down", Change("Lamp Power", CounterChangeType.Decrement));
            // Sets Lamp Power straight to 9, past the four glow images, shade colours and hero
            // tints defined below.
            Spot("Lamp Overload", Change("Lamp Power", CounterChangeType.Equals, 9));
            Spot("Lamp Reset", Change("Lamp Power", CounterChangeType.Reset));
            Spot("Dial Turn", Change("Dial", CounterChangeType.Increment));
            Spot("Dial Back", Change("Dial", CounterChangeType.Decrement));
            Spot("Gather Courage", Change("Courage", CounterChangeType.Increment));
            Spot("Loose Wire", Change(null, CounterChangeType.Increment));
            // Music Off and Music On write the Mute Music counter as 1 and 0, and the readout's
            // first line shows its value.
            Spot("Music Off", Change("Mute Music", CounterChangeType.Equals, 1));
            Spot("Music On", Change("Mute Music", CounterChangeType.Equals, 0));
            Spot("Flip A", Change("Switch A", CounterChangeType.Increment));
            Spot("Flip B", Change("Switch B", CounterChangeType.Increment));
            Spot("Light Torch", Change("Torch Lit", CounterChangeType.Increment));
            Spot("Charge Telekinesis", Change("Telekinesis Charged", CounterChangeType.Increment));
            // Supply Crate gives both items that the Old Door's one-of and all-of item tests
            // check.
            Spot("Supply Crate", Pack(add: new[] { torch, rope }));
            Spot("Rope Coil", Pack(add: new[] { rope }));
            Spot("Drop Rope", Pack(remove: new[] { rope }));
            Spot("Psionic Tome", Pack(learn: new[] { telekinesis }));
            Spot("Forget Telekinesis", Pack(forget: new[] { telekinesis }));
            Spot("Chirpbox Shelf", Pack(take: new[] { chirpbox }));
            Spot("Return Chirpbox", Pack(drop: new[] { chirpbox }));
            // The custom outcome runs a DataNameEntryRoutine, which opens the name entry dialog
            // described by LususDialog. The note below and the readout then show the entered name
            // through the {lusus} token.
            Spot("Lusus Portrait", Kit.Asset<CustomOutcome>("Custom Outcome", "customScriptToRun", Kit.Asset<DataNameEntryRoutine>("Name The Lusus", "Dialog", DataJobsData.LususDialog)));
            Spot("Note From Lusus", OutcomeData.Message("A note in {lusus}'s scrawl: COME HOME SOON, LOVE {lusus}."));
            // Adds Jude to the party at the Jude Spot point placed above, facing left. The Old
            // Door's MustBeHero test checks for Jude.
            Spot("Call Jude", Heroes("AddHeroToParty", HeroNum.Jude, "AddHeroSpawnLocation", "Jude Spot", "AddHeroFacing", Facing.Left));
            Spot("Dismiss Jude", Heroes("RemoveHeroFromParty", HeroNum.Jude));
            Spot("Unlock Xefros", Heroes("UnlockHero", (int)HeroNum.Xefros));
            Spot("Lock Xefros", Heroes("DisableHero", (int)HeroNum.Xefros));
            // Raises Cat Awake, the counter that gates the cat's hotspot built in BuildDataCat.
            Spot("Cat Bell", Change("Cat Awake", CounterChangeType.Increment));
            // Leads back to FirstScene. When the hero comes back in through BuildDataRoomDoor, the
            // HeroSpawnPoint given at the end of this method places them.
            Kit.Hotspot(Kit.Point("Joey Room Door", environment.transform, -6f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Back To Joey", false, Kit.OutcomeNode("Back To Joey", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", FirstScene)))));
            // The canvas holds ten nodes, each built by DoorNode with a condition that sets
            // exactly one field. Each message therefore tests a single rule: items, abilities, a
            // counter, the hero, the last or current scene, or the alternate title.
            Kit.Hotspot(Kit.Point("Old Door", environment.transform, 6f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Old Door", false,
                DoorNode("Torch Or Rope", "Light spills under the door.", "_requiresOneOfTheseItems", new[] { torch, rope }),
                DoorNode("Torch And Rope", "You could climb over it.", "_requiresAllOfTheseItems", new[] { torch, rope }),
                DoorNode("No Rope", "Nothing to climb with.", "_mustNotHaveTheseItems", new[] { rope }),
                DoorNode("Telekinesis", "The lock rattles at your mind.", "_mustHaveTheseAbilities", new[] { telekinesis }),
                DoorNode("No Telekinesis", "The lock ignores you.", "_mustNotHaveTheseAbilities", new[] { telekinesis }),
                DoorNode("Bright Lamp", "The lamp shows a keyhole.", "_counterTests", new[] { new CounterTest(lamp, ComparisonOp.GreaterThan, 2) }),
                DoorNode("Jude Leads", "Jude knows this door.", "MustBeHero", HeroNum.Jude),
                DoorNode("From Joey", "Joey's room is behind you.", "LastScene", FirstScene),
                DoorNode("In The Data Room", "A plaque reads DATA ROOM.", "CurrentScene", DataRoom),
                DoorNode("Alt Title", "The alternate title glows.", "AltTitleActive", true))));

            // A separate screen-space overlay canvas holds the readout and the lamp UI, so they
            // draw over the scene.
            GameObject canvasGo = Kit.Ui("Data Room Canvas", null);
            Kit.Add<Canvas>(canvasGo, "renderMode", RenderMode.ScreenSpaceOverlay);
            Transform canvas = canvasGo.transform;
            // The five texts are assigned in this order, and DataReadout writes them by index 0 to
            // 4: counters, outcome tallies, party, pack and name.
            Kit.Add<DataReadout>(Kit.Ui("Data Readout", canvas), "Lines", new[]
            {
                Kit.Text("Counter Readout", canvas), Kit.Text("Outcome Readout", canvas), Kit.Text("Party Readout", canvas), Kit.Text("Pack Readout", canvas), Kit.Text("Name Readout", canvas)
            });

            GameObject glow = Kit.Ui("Lamp Glow", canvas);
            // Fading in and fading out both last 0.25 s on a linear curve, from alpha 0 to 1 and
            // back.
            Kit.Add<ImageFader>(glow, "inTween", AnimationCurve.Linear(0f, 0f, 0.25f, 1f), "outTween", AnimationCurve.Linear(0f, 1f, 0.25f, 0f));
            // Four glow images, named Lamp Glow 0 to 3, are each made fully transparent by
            // DataClear before the switcher receives them.
            Kit.Add<ImageSwitcher>(glow, "_counter", lamp, "images", Enumerable.Range(0, 4).Select(i => DataClear(Kit.Image("Lamp Glow " + i, glow.transform))).ToArray());
            GameObject face = Kit.Go("Dial Face", environment.transform);
            // Uses the same 0.25 s linear fades as the glow, here for sprite renderers instead of
            // UI images.
            Kit.Add<SpriteFader>(face, "inTween", AnimationCurve.Linear(0f, 0f, 0.25f, 1f), "outTween", AnimationCurve.Linear(0f, 1f, 0.25f, 0f));
            Kit.Add<SpriteRendererSwitcher>(face, "_counter", dial, "sprites", Enumerable.Range(0, 4).Select(i =>
            {
                SpriteRenderer sprite = Kit.Go("Dial Face " + i, face.transform).AddComponent<SpriteRenderer>();
                sprite.sprite = Kit.Sprite("Dial Face " + i);
                return sprite;
            }).ToArray());
            // The parameter names added here must match the strings used below. Power and Brave
            // are fed by the counter driver, and Dial is fed by the AnimSwitcher.
            RuntimeAnimatorController figureController = new RuntimeAnimatorController { name = "Lamp Figure" };
            figureController.AddState("Idle", 1f, true);
            figureController.AddParameter("Power", AnimatorControllerParameterType.Int);
            figureController.AddParameter("Brave", AnimatorControllerParameterType.Bool);
            figureController.AddParameter("Dial", AnimatorControllerParameterType.Int);
            GameObject figure = Kit.Go("Lamp Figure", environment.transform);
            Animator figureAnimator = figure.AddComponent<Animator>();
            figureAnimator.runtimeAnimatorController = figureController;
            Kit.Add<CounterAnimationParamDriver>(figure, "_counterAnimationParameters", new[]
            {
                new CounterAnimParam { Counter = lamp, ParamName = "Power", ParamType = AnimatorControllerParameterType.Int },
                new CounterAnimParam { Counter = courage, ParamName = "Brave", ParamType = AnimatorControllerParameterType.Bool }
            });
            Kit.Add<AnimSwitcher>(figure, "_counter", dial, "_animator", figureAnimator, "_parameter", "Dial");
            GameObject speaker = Kit.Go("Dial Speaker", environment.transform);
            // The speaker is tagged SFX and kept from playing on creation. Its switcher gets four
            // half-second mono clips (22050 samples at 44100 Hz).
            speaker.tag = "SFX";
            speaker.AddComponent<AudioSource>().playOnAwake = false;
            Kit.Add<AudioSwitcher>(speaker, "_counter", dial, "clips", Enumerable.Range(0, 4).Select(i => AudioClip.Create("Dial Tone " + i, 22050, 1, 44100, false)).ToArray());
            RuntimeAnimatorController puppetController = new RuntimeAnimatorController { name = "Dial Puppet" };
            puppetController.AddState("Idle", 1f, true);
            puppetController.AddParameter("Facing", AnimatorControllerParameterType.Int);
            GameObject puppet = Kit.Go("Dial Puppet", environment.transform);
            puppet.AddComponent<Animator>().runtimeAnimatorController = puppetController;
            // Four override entries for the dial: entries 0 and 3 are null, while entries 1 and 2
            // override the puppet's controller.
            Kit.Add<OverrideControllerSwitcher>(puppet, "_counter", dial, "Overrides", new[]
            {
                null, new AnimatorOverrideController(puppetController) { name = "Dial Puppet Happy" }, new AnimatorOverrideController(puppetController) { name = "Dial Puppet Sad" }, null
            });
            // Each listener watches one switch counter, and both feed the multiplexer, which
            // writes the Switch Bits counter shown in the readout. The Flip A and Flip B hotspots
            // raise the inputs.
            CounterListener switchA = Kit.Add<CounterListener>(Kit.Go("Switch A Listener", environment.transform), "_counter", GameData.Counter("Switch A"));
            CounterListener switchB = Kit.Add<CounterListener>(Kit.Go("Switch B Listener", environment.transform), "_counter", GameData.Counter("Switch B"));
            Kit.Add<CounterMultiplexer>(Kit.Go("Switch Panel", environment.transform), "_counter", GameData.Counter("Switch Bits"), "inputs", new[] { switchA, switchB });
            Image shade = Kit.Image("Lamp Shade", canvas);
            // Four colours in order: black, red, orange, yellow. This matches the count of glow
            // images.
            Kit.Add<CounterColorSwapper>(shade.gameObject, "_targetImage", shade, "_counter", lamp, "_colorsToSwap", new[] { Color.black, Color.red, new Color(1f, 0.6f, 0f), new Color(1f, 1f, 0f) });
            // Each swap pairs a counter with the thing named in AbilityName, where isItem marks
            // the torch as an item, and two icons with the normal one first. Light Torch and
            // Charge Telekinesis raise these counters.
            Kit.Add<CounterIconSwapper>(Kit.Go("Icon Swapper", environment.transform), "_counterSwaps", new[]
            {
                new CounterAbilitySwap { isItem = true, Counter = GameData.Counter("Torch Lit"), AbilityName = "Torch", swapIcons = new[] { torch.Icon, Kit.Sprite("Torch Lit") } },
                new CounterAbilitySwap { Counter = GameData.Counter("Telekinesis Charged"), AbilityName = "Telekinesis", swapIcons = new[] { telekinesis.Icon, Kit.Sprite("Telekinesis Charged") } }
            });
            BuildDataCat(environment.transform);
            BuildSoundOverlay("Dial");

            // Hooked below to the dial's Incremented change, so it raises Dial Chimes, which the
            // readout's second line lists.
            UnityEvent chime = new UnityEvent();
            chime.AddListener(GameData.Counter("Dial Chimes").Increment);
            // The two tallies record dial changes into Dial Clicks (any change) and Dial Home
            // (value 0). The lamp counter picks one of four hero tints from grey to white. A hero
            // arriving from FirstScene is placed at the entrance facing right.
            GameSceneManager(sceneManager.gameObject, environment, extents,
                "_localCounterChangeOutcomes", new[]
                {
                    DataJobsData.Tally(dial, CounterChangedType.Changed, 0, Kit.Condition(), "Dial Clicks"),
                    DataJobsData.Tally(dial, CounterChangedType.Value, 0, Kit.Condition(), "Dial Home")
                },
                "_localCounterChangeEvents", new[] { new CounterChangeEvent { Counter = dial, ChangeType = CounterChangedType.Incremented, Event = chime } },
                "_heroColorControlCounter", lamp,
                "_heroTint", new[] { new Color(0.5f, 0.5f, 0.5f), new Color(0.8f, 0.8f, 0.6f), new Color(1f, 0.9f, 0.7f), Color.white },
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = entrance.transform, Facing = Facing.Right } });
        }

        // A cat NPC whose hotspot works only while its counter is above zero (Character.InteractableCounter).
        static void BuildDataCat(Transform environment)
        {
            // Hotspot returns a component whose GameObject becomes the NPC root. The sprite is
            // made a child so the NPC can be given its SpriteTransform.
            GameObject cat = Kit.Hotspot(Kit.Point("Sleepy Cat", environment, 3f, -2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Pet Cat", false, Kit.OutcomeNode("Pet Cat", 0f, null,
                OutcomeData.Message("The cat purrs."))))).gameObject;
            GameObject sprite = Kit.Go("Sleepy Cat Sprite", cat.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Sleepy Cat");
            sprite.AddComponent<Animator>();
            cat.AddComponent<PolyNavAgent>();
            // The cat is not registered with the NPC manager. Cat Awake is raised by the Cat Bell
            // hotspot.
            Kit.Add<NPC>(cat, "RegisterWithNPCManager", false, "SpriteTransform", sprite.transform, "InteractableCounter", GameData.Counter("Cat Awake"));
        }

        static Image DataClear(Image image)
        {
            // Keeps the colour white but sets alpha to 0, so each glow image starts invisible. It
            // returns the same image so it can be used inside the Select above.
            image.color = new Color(1f, 1f, 1f, 0f);
            return image;
        }

        static OutcomeBase DoorNode(string name, string message, string field, object value)
        {
            // Each call builds a fresh condition, sets only the given field on it, and gives the
            // node a single message action.
            return Kit.OutcomeNode(name, 0f, Kit.Set(Kit.Condition(), field, value), OutcomeData.Message(message));
        }
    }

    // Shows the room's data as text, as the player sees it with the screen command.
    public class DataReadout : MonoBehaviour
    {
        /// <summary>
        /// Filled by index in Update, so at least five entries are needed. The Data Room supplies
        /// counters, outcomes, party, pack and name, in that order.
        /// </summary>
        public TMP_Text[] Lines;

        /// <summary>
        /// Rebuilds every line each frame from live data. It returns early when no SceneManager
        /// instance exists, since all counter values are read through it.
        /// </summary>
        private void Update()
        {
            DynamicDataManager data = GameManager.instance._dynamicDataManager;
            AdventureCore.SceneManager scene = AdventureCore.SceneManager.instance;
            if (scene == null)
            {
                return;
            }
            string Value(string counter)
            {
                // Produces text such as "Dial 3". Each name is looked up in GameData on every
                // call.
                return counter + " " + scene.GetCounterValue(GameData.Counter(counter));
            }
            LiveHeroData leader = data.CurrentParty.PartyLeader;
            // Entries are joined with " | ", for example "Lamp Power 2 | Dial 0 | Courage 1 |
            // ...".
            Lines[0].text = string.Join(" | ", new[] { "Lamp Power", "Dial", "Courage", "Switch Bits", "Mute Music", "Ep1 Chahut Beaten" }.Select(Value));
            Lines[1].text = string.Join(" | ", new[] { "Lamp Blazes", "Lamp Hums", "Lamp Brightened By Torch", "Dial Clicks", "Dial Home", "Dial Chimes" }.Select(Value));
            // The leader comes first, then followers joined with " + ", for example "Party: Joey +
            // Jude". Every other party is listed by its leader, followed by "unlocked" or
            // "locked".
            Lines[2].text = "Party: " + string.Join(" + ", new[] { leader }.Concat(data.CurrentParty.Followers).Select(h => h.DisplayName))
                + " | others: " + string.Join(", ", data.Parties.Where(p => p != data.CurrentParty).Select(p => p.PartyLeader.DisplayName + (p.Unlocked ? " unlocked" : " locked")));
            // Only the leader's pack is shown. A quantity suffix appears only above 1, so two
            // ropes show as "Rope x2" while a single torch shows just "Torch".
            Lines[3].text = "Items: " + string.Join(", ", leader.Inventory.Select(r => r.Data.DisplayName + (r.Quantity > 1 ? " x" + r.Quantity : "")))
                + " | Abilities: " + string.Join(", ", leader.Abilities.Select(a => a.DisplayName)) + " | Devices: " + string.Join(", ", leader.Devices.Select(a => a.DisplayName));
            // The game manager replaces the {lusus} token, so this shows the name entered through
            // the Lusus Portrait, next to the Lusus Named and Cat Awake counters.
            Lines[4].text = GameManager.instance.ParseSpecialCharacters("Lusus: {lusus}") + " | " + Value("Lusus Named") + " | " + Value("Cat Awake");
        }
    }

    // The project's custom routine that opens the name entry dialog for a named thing (its InputDialogAction).
    public class DataNameEntryRoutine : CustomRoutineBase
    {
        /// <summary>
        /// Used here only as a holder of dialog settings; routine reads five of its fields.
        /// </summary>
        public InputDialogAction Dialog;

        /// <summary>
        /// Opens the dialog and ends at once with yield break, so the routine does not wait for the
        /// player to enter a name.
        /// </summary>
        public override IEnumerator routine()
        {
            GameManager.instance.Hud.ShowNameEntryDialog(Dialog._namedCounter, Dialog._replacementText, Dialog._title, Dialog._defaultText, Dialog._defaultName);
            yield break;
        }
    }
}
