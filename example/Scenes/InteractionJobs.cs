// Interaction content (E1-E8): the first scene's interactables, the "102 Hive Hallway" scene (Alternia HUD), the Hud's hint verb list and interaction wiring, the cursor's animator controller.
using System.Linq;
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// This scene name is used by the first scene's Door exit, by its return spawn point and by
        /// the device blocker. The hallway's own door exits back to FirstScene.
        /// </summary>
        public const string HiveHallway = "102 Hive Hallway";

        /// <summary>
        /// Adds the first scene's interactables. It must run after the scene's SceneManager exists,
        /// because it looks that manager up and extends its spawn points. The crowbar item fetched
        /// first is reused by the backpack, its visibility rule and the icon swapper.
        /// </summary>
        static void BuildInteractionContent(GameObject environment)
        {
            ItemData crowbar = GameData.Item("Crowbar");
            Kit.Go("PolyNav Map", environment.transform).AddComponent<PolyNav2D>();

            // The backpack gives the crowbar plus abilities split over two arrays, then shows a
            // message. Its visibility condition lists the crowbar under _mustNotHaveTheseItems,
            // which ties the hotspot to whether the crowbar is held.
            Kit.Hotspot(Kit.Point("Backpack", environment.transform, -3f, -2.5f), true, Kit.Verb("Open", Kit.OutcomeCanvas("Open Backpack", false, Kit.OutcomeNode("Open Backpack", 0f, null,
                InteractionData.Give(new[] { crowbar }, new[] { GameData.Ability("Strength"), GameData.Ability("Whistle") }, new[] { GameData.Ability("Phone") }),
                OutcomeData.Message("Inside the backpack: a crowbar and Joey's phone."))),
                "_visibilityConditions", new[] { Kit.Set(Kit.Condition(), "_mustNotHaveTheseItems", new[] { crowbar }) }));

            // The bookshelf has four verbs. Search needs an approach first. Read carries a
            // condition that Lights On equals exactly 1, and the Light Switch below increments
            // that counter on each flip.
            Interactable bookshelf = Kit.Hotspot(Kit.Point("Bookshelf", environment.transform, 4f, 0f), false,
                Kit.Verb("Look", InteractionData.Say("Dusty books. One shelf is loose.")),
                Kit.Verb("Search", InteractionData.Say("Nothing behind the books but dust."), "_mustApproach", true),
                Kit.Verb("look", InteractionData.Say("Still dusty.")),
                Kit.Verb("Read", InteractionData.Say("By the light you read: 'Property of Joey Claire'."), "_visibilityConditions", new[] { Kit.Condition(new CounterTest(GameData.Counter("Lights On"), ComparisonOp.Equals, 1)) }));
            // Sets the bookshelf's TargetId and an interaction position at local (-1, -2) under
            // it.
            bookshelf.TargetId = InteractionData.BookshelfTarget;
            bookshelf.InteractionPosition = Kit.Go("Bookshelf Interaction Position", bookshelf.transform).transform;
            bookshelf.InteractionPosition.localPosition = new Vector3(-1f, -2f, 0f);

            Kit.Hotspot(Kit.Point("Coin Jar", environment.transform, -4f, -1f), true, Kit.Verb("Take", Kit.OutcomeCanvas("Take Coin", false, Kit.OutcomeNode("Take Coin", 0f, null,
                InteractionData.Give(new[] { GameData.Item("Coin") }, null, null))))).TargetId = InteractionData.CoinJarTarget;

            // An Increment change on Lights On, set straight into an OutcomeActionCounters and
            // paired with a message in one node.
            CounterChange flip = new CounterChange { counter = GameData.Counter("Lights On"), ChangeType = CounterChangeType.Increment };
            OutcomeActionCounters flipAction = ScriptableObject.CreateInstance<OutcomeActionCounters>();
            flipAction.counterChanges = new[] { flip };
            Kit.Hotspot(Kit.Point("Light Switch", environment.transform, -6f, 0f), false, Kit.Verb("Flip", Kit.OutcomeCanvas("Flip Switch", false, Kit.OutcomeNode("Flip Switch", 0f, null,
                flipAction, OutcomeData.Message("Click.")))));

            GameObject closeups = Kit.Go("Closeups");
            // The close-up and its two extent objects are siblings under Closeups. They are then
            // placed in world space: centre at y 2, top at 3 and bottom at 1, which is a
            // half-height of 1 around the window at (0, 2). Kit.Get reads back the transforms
            // stored in the fields.
            ZoomTarget windowCloseup = Kit.Add<ZoomTarget>(Kit.Go("Window Closeup", closeups.transform),
                "_topExtent", Kit.Go("Window Closeup Top", closeups.transform).transform,
                "_bottomExtent", Kit.Go("Window Closeup Bottom", closeups.transform).transform,
                "_showHUD", true);
            windowCloseup.transform.position = new Vector3(0f, 2f, 0f);
            Kit.Get<Transform>(windowCloseup, "_topExtent").position = new Vector3(0f, 3f, 0f);
            Kit.Get<Transform>(windowCloseup, "_bottomExtent").position = new Vector3(0f, 1f, 0f);
            // This zoom action references the ZoomTarget object itself rather than naming it
            // through ZoomTargetName.
            OutcomeActionZoom zoom = ScriptableObject.CreateInstance<OutcomeActionZoom>();
            zoom.ZoomTarget = windowCloseup;
            Kit.Hotspot(Kit.Point("Window", environment.transform, 0f, 2f), false, Kit.Verb("Look Closer", Kit.OutcomeCanvas("Look Closer", false, Kit.OutcomeNode("Look Closer", 0f, null, zoom)))).TargetId = InteractionData.WindowTarget;

            // Leaving needs an approach to the door's interaction position at local (-0.5, -1).
            // The exit outcome loads HiveHallway.
            Interactable door = Kit.Hotspot(Kit.Point("Door", environment.transform, 7f, -1f), false, Kit.Verb("Leave", Kit.OutcomeCanvas("Leave", false, Kit.OutcomeNode("Leave", 0f, null,
                InteractionExit(HiveHallway))), "_mustApproach", true));
            door.TargetId = InteractionData.DoorTarget;
            door.InteractionPosition = Kit.Go("Door Interaction Position", door.transform).transform;
            door.InteractionPosition.localPosition = new Vector3(-0.5f, -1f, 0f);
            // Returns from the hallway land at (6, -2), next to the door at x 7, and the spawn
            // point below turns the hero to face left.
            GameObject fromHallway = Kit.Go("Spawn From Hive Hallway", environment.transform);
            fromHallway.transform.position = new Vector3(6f, -2f, 0f);
            // First throws InvalidOperationException if no root object has a SceneManager, so the
            // scene's manager must be added before this runs.
            AdventureCore.SceneManager manager = environment.scene.GetRootGameObjects().Select(root => root.GetComponent<AdventureCore.SceneManager>()).First(m => m != null);
            // Append yields the existing spawn points plus one more. ToArray stores the result
            // back, keeping the StartMenu spawn set by BuildFirstScene.
            Kit.Set(manager, "_heroSpawnPoints", Kit.Get<HeroSpawnPoint[]>(manager, "_heroSpawnPoints").Append(
                new HeroSpawnPoint { PreviousScene = HiveHallway, Location = fromHallway.transform, Facing = Facing.Left }).ToArray());

            // The Cobweb's only verb carries a condition with its _never flag set.
            Kit.Hotspot(Kit.Point("Cobweb", environment.transform, -7f, 3f), false, Kit.Verb("Brush", InteractionData.Say("Eww."), "_visibilityConditions", new[] { Kit.Set(Kit.Condition(), "_never", true) }));

            // Swaps the crowbar icon between its normal icon and the bent one, driven by the
            // Crowbar Bent counter.
            Kit.Add<CounterIconSwapper>(Kit.Go("Crowbar Icon Swapper", environment.transform), "_counterSwaps", new[]
            {
                new CounterAbilitySwap { isItem = true, Counter = GameData.Counter("Crowbar Bent"), AbilityName = "Crowbar", swapIcons = new[] { crowbar.Icon, InteractionData.BentCrowbarIcon } }
            });
        }

        /// <summary>
        /// Builds the hallway scene with a door back to FirstScene and a lamp. The lamp's Switch
        /// Off outcome activates an inactive Darkness object that carries DisableCursor.
        /// </summary>
        static void BuildHiveHallway()
        {
            GameObject environment = Kit.Go("Environment");
            GameObject spawn = Kit.Point("Spawn From Joey Start", environment.transform, -5f, -2f);
            CameraExtents extents = SceneExtents(environment.transform);
            Kit.Go("PolyNav Map", environment.transform).AddComponent<PolyNav2D>();
            Kit.Hotspot(Kit.Point("Hallway Door", environment.transform, -7f, -1f), false, Kit.Verb("Go Back", Kit.OutcomeCanvas("Go Back", false, Kit.OutcomeNode("Go Back", 0f, null,
                InteractionExit(FirstScene)))));
            GameObject darkness = Kit.Go("Darkness", environment.transform, false);
            darkness.AddComponent<DisableCursor>();
            OutcomeActionUtility lightsOut = ScriptableObject.CreateInstance<OutcomeActionUtility>();
            // The listener captures darkness, so the outcome asset keeps a reference to this scene
            // object.
            lightsOut.EventOutcome.AddListener(() => darkness.SetActive(true));
            Kit.Hotspot(Kit.Point("Hallway Lamp", environment.transform, 2f, 1f), true,
                Kit.Verb("Switch Off", Kit.OutcomeCanvas("Switch Off", false, Kit.OutcomeNode("Switch Off", 0f, null,
                    lightsOut, OutcomeData.Message("It's pitch dark. The way back is to the left.")))));

            // Among the scene managers built in these files, only this one sets _hudIndex, to 1.
            // Its spawn point serves arrivals from FirstScene at (-5, -2).
            GameSceneManager(Kit.Go("Scene Manager"), environment, extents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = spawn.transform, Facing = Facing.Right } },
                "_hudIndex", 1);
        }

        /// <summary>
        /// Wires interaction parts into an existing Hud: device scene blockers, a leader counter
        /// per portrait, a refusal outcome for switching and a hint verb list. The Hud must already
        /// hold a DeviceSlot, a HeroPortraitBar with slots and a HintButton, which may be inactive.
        /// </summary>
        static void BuildInteractionHud(Hud hud)
        {
            DeviceSlot device = Kit.Get<DeviceSlot>(hud, "_deviceSlot");
            // Inside HiveHallway, the device's blocker verb Check Signal answers that there is no
            // signal.
            Kit.Set(device, "_messageSound", AudioClip.Create("Phone Buzz", 22050, 1, 44100, false), "_sceneBlockers", new[]
            {
                new DeviceSlot.DeviceSceneBlocker { sceneName = HiveHallway, blockerVerbs = new[] { Kit.Verb("Check Signal", InteractionData.Say("No signal in here.")) } }
            });
            HeroPortraitBar portraits = Kit.Get<HeroPortraitBar>(hud, "_heroPortraitBar");
            foreach (HeroPortraitBar.HeroSlotData slot in Kit.Get<HeroPortraitBar.HeroSlotData[]>(portraits, "_heroSlots"))
            {
                // The counter name comes from the button name: a button named 'Hero A Portrait'
                // maps to 'Hero A Leader'. Replace removes every occurrence of ' Portrait'.
                slot.HeroLeaderCounter = GameData.Counter(slot.HeroButton.name.Replace(" Portrait", "") + " Leader");
            }
            portraits.CustomSwitchOutcome = InteractionData.SwitchRefusal;

            // Passing true lets GetComponentInChildren find an inactive HintButton. If there is
            // none, hint is null and the next line throws.
            HintButton hint = hud.GetComponentInChildren<HintButton>(true);
            // The list starts inactive, as a sibling of the hint button.
            GameObject list = Kit.Ui("Hint List", hint.transform.parent, false);
            list.AddComponent<CanvasGroup>();
            VerticalLayoutGroup layout = list.AddComponent<VerticalLayoutGroup>();
            // RectOffset takes left, right, top, bottom: 8 on each side, 6 at top and bottom, with
            // 4 between children.
            layout.padding = new RectOffset(8, 8, 6, 6);
            layout.spacing = 4f;
            VerbMenu menu = list.AddComponent<VerbMenu>();
            Button[] buttons = new Button[4];
            Text[] labels = new Text[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                // index copies i so each lambda keeps its own value. Capturing i directly would
                // make every button pass 4, the value i has once the loop ends.
                int index = i;
                buttons[i] = Kit.Button("Hint Verb " + (i + 1), list.transform, null, () => menu.OnMenuButtonClicked(index));
                buttons[i].gameObject.AddComponent<LayoutElement>().preferredHeight = 40f;
                labels[i] = HudLabel("Hint Verb " + (i + 1) + " Label", buttons[i].transform);
            }
            // Close first cancels the menu through the listener given at creation, then hides the
            // list through the listener added after it.
            Kit.Button("Close Hint List", list.transform, "Close", menu.Cancel).onClick.AddListener(() => list.SetActive(false));
            Kit.Set(menu, "_buttons", buttons, "_labels", labels);
            // Opening shows the list first, then fills the menu with the hint button's verbs.
            Button open = Kit.Button("Hints", hint.transform.parent, "Hints", () => list.SetActive(true));
            open.onClick.AddListener(() => menu.SetVerbs(hint));
        }

        /// <summary>
        /// The base layer has one state per Cursor.State value, entered from any state when
        /// CursorState equals that value's int, ClickedOnItem is false and Hidden is false. Every
        /// condition on a transition must hold. Item Selected takes over when ClickedOnItem is set,
        /// and Hidden takes over whenever Hidden is true, whatever CursorState says. The Race layer
        /// picks one state per HeroRace value from the Troll int.
        /// </summary>
        public static RuntimeAnimatorController BuildCursorController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Cursor" };
            controller.AddParameter("CursorState", AnimatorControllerParameterType.Int);
            controller.AddParameter("Troll", AnimatorControllerParameterType.Int);
            controller.AddParameter("TextureOverride", AnimatorControllerParameterType.Bool);
            controller.AddParameter("ClickedOnItem", AnimatorControllerParameterType.Bool);
            controller.AddParameter("Hidden", AnimatorControllerParameterType.Bool);
            controller.AddParameter("OverHUD", AnimatorControllerParameterType.Bool);
            // A single condition object shared by every visible state's transition and by Item
            // Selected.
            AnimatorCondition shown = new AnimatorCondition(AnimatorConditionMode.IfNot, "Hidden");
            foreach (AdventureCore.Cursor.State state in System.Enum.GetValues(typeof(AdventureCore.Cursor.State)))
            {
                controller.AddAnyStateTransition(controller.AddState(state.ToString(), 1f, true),
                    new AnimatorCondition(AnimatorConditionMode.Equals, "CursorState", (int)state), new AnimatorCondition(AnimatorConditionMode.IfNot, "ClickedOnItem"), shown);
            }
            controller.AddAnyStateTransition(controller.AddState("Item Selected", 1f, true), new AnimatorCondition(AnimatorConditionMode.If, "ClickedOnItem"), shown);
            controller.AddAnyStateTransition(controller.AddState("Hidden", 1f, true), new AnimatorCondition(AnimatorConditionMode.If, "Hidden"));
            AnimatorControllerLayer race = controller.AddLayer("Race");
            foreach (HeroRace kind in System.Enum.GetValues(typeof(HeroRace)))
            {
                race.AddAnyStateTransition(race.AddState(kind.ToString(), 1f, true), new AnimatorCondition(AnimatorConditionMode.Equals, "Troll", (int)kind));
            }
            return controller;
        }

        /// <summary>
        /// Builds a bare change-scene outcome to the given scene. The first scene's Door and the
        /// Hallway Door use it.
        /// </summary>
        static OutcomeActionChangeScene InteractionExit(string scene)
        {
            OutcomeActionChangeScene exit = ScriptableObject.CreateInstance<OutcomeActionChangeScene>();
            exit.GoToScene = scene;
            return exit;
        }
    }
}
