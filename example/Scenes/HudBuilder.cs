// The Hud prefab of the Global Module, built inactive (the SceneWrangler shows it in game scenes): the canvas with the Hud and the UI pieces its code reads.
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
        /// Theme order for every two-entry theme array in this file: index 0 is Earth and index 1
        /// is Alternia. HudThemeSprites and the child swappers follow this order.
        /// </summary>
        private static readonly string[] HudThemes = { "Earth", "Alternia" };
        /// <summary>
        /// The number of ability slots. The bar's background sprite arrays hold one more entry than
        /// this, numbered 0 to 4.
        /// </summary>
        private const int HudAbilitySlots = 4;

        /// <summary>
        /// Builds the root inactive and adds the Hud early so its methods can be bound to buttons.
        /// It then creates each piece and hands them all to the Hud in one Kit.Set. The
        /// interaction, scene-flow and conversation parts are added to the finished Hud afterwards.
        /// </summary>
        public static Hud BuildHud(Transform parent, Camera uiCamera)
        {
            GameObject root = Kit.Ui("Hud", parent, false);
            Canvas canvas = root.AddComponent<Canvas>();
            // The canvas renders through the given UI camera, which the tutorial spawner is also
            // given.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = uiCamera;
            Hud hud = root.AddComponent<Hud>();
            Transform hudRoot = root.transform;

            // The bars and the menu button sit under Title Safe, which the Hud also receives as
            // _titleSafe.
            Transform fixtures = Kit.Ui("Fixtures", hudRoot).transform;
            RectTransform titleSafe = (RectTransform)Kit.Ui("Title Safe", fixtures).transform;
            InventoryBar inventoryBar = BuildInventoryBar(titleSafe);
            AbilityBar abilityBar = BuildAbilityBar(titleSafe);
            DeviceSlot deviceSlot = BuildDeviceSlot(titleSafe);
            // The highlight is created inside the portrait bar but is stored on the Hud as
            // _portraitClickyHighlight.
            HeroPortraitBar portraitBar = BuildPortraitBar(titleSafe, out GameObject portraitHighlight);
            Image hintButton = BuildHintButton(titleSafe);
            Button menuButton = Kit.Button("Menu", titleSafe, "Menu", hud.PopPauseMenu);
            // The normal and lit sprites are each a two-theme pair, Earth first.
            Kit.Add<HUDButtonImgSwapper>(menuButton.gameObject, "sprites", HudThemeSprites("Menu Button"), "HighlightSprite", HudThemeSprites("Menu Button Lit"));

            GameObject messageGo = Kit.Ui("Message Box", hudRoot);
            messageGo.AddComponent<CanvasGroup>();
            messageGo.AddComponent<Image>();
            // Two colours, white then pale green, matching the two entries of the other HUD
            // swappers here.
            Kit.Add<HUDImgColorSwapper>(messageGo, "colors", new[] { Color.white, new Color(0.6f, 1f, 0.6f) });
            MessageBox messageBox = Kit.Add<MessageBox>(messageGo, "_text", Kit.Text("Message", messageGo.transform));
            // Links with these IDs in a message's text act as confirm or cancel.
            messageBox.LinkMappings.Add(new MessageBox.LinkIdMapping { LinkID = "confirm", TriggerConfirm = true });
            messageBox.LinkMappings.Add(new MessageBox.LinkIdMapping { LinkID = "cancel", TriggerCancel = true });

            Button showUi = Kit.Button("Show UI", hudRoot, "Show UI", hud.ShowHUD);
            // GameManager.instance is read when the button is clicked, not at build time. The Back
            // button starts hidden.
            Button back = Kit.Button("Back", hudRoot, "Back", () => GameManager.instance.ZoomBack());
            back.gameObject.SetActive(false);
            // The catcher image starts inactive. Its ClickCatcher component is added during the
            // Kit.Set below.
            GameObject clickCatcher = Kit.Image("Click Catcher", hudRoot, false).gameObject;
            RadialMenu radialMenu = BuildRadialMenu(hudRoot);
            Image modalShield = Kit.Image("Modal Shield", hudRoot, false);
            GameObject nameBoxGo = Kit.Ui("Name Box", hudRoot, false);
            NameBox nameBox = Kit.Add<NameBox>(nameBoxGo, "_label", HudLabel("Name Box Label", nameBoxGo.transform));

            // The pause screen and the pause menu both start inactive.
            GameObject pauseScreen = Kit.Ui("Pause Screen", hudRoot, false);
            PauseMenu pauseMenu = Kit.Add<PauseMenu>(Kit.Ui("Pause Menu", pauseScreen.transform, false));
            pauseMenu.gameObject.AddComponent<CanvasGroup>();
            // The dialogs are built before the pause buttons because the Options, Main Menu and
            // Quit Game callbacks capture them.
            OptionsDialog options = BuildOptionsDialog(hudRoot, hud);
            SaveGameDialog saveDialog = BuildSaveDialog(hudRoot, hud);
            LoadGameDialog loadDialog = BuildLoadDialog(hudRoot, hud, pauseMenu);
            ExitVerifyDialog exitDialog = BuildExitVerifyDialog(hudRoot, hud);
            // Main Menu and Quit Game go through the same exit check and differ only in the
            // ExitToMainMenu flag, which is set before AttemptExit.
            Kit.Set(pauseMenu, "_buttons", new[]
            {
                Kit.Button("Resume", pauseMenu.transform, "Resume", hud.ReturnToDefaultState),
                Kit.Button("Save Game", pauseMenu.transform, "Save Game", hud.ShowSaveDialog),
                Kit.Button("Load Game", pauseMenu.transform, "Load Game", hud.ShowLoadDialog),
                Kit.Button("Options", pauseMenu.transform, "Options", () => hud.ShowPopupDialog(options.gameObject)),
                Kit.Button("Main Menu", pauseMenu.transform, "Main Menu", () => { hud.ExitToMainMenu = true; hud.AttemptExit(exitDialog.gameObject); }),
                Kit.Button("Quit Game", pauseMenu.transform, "Quit Game", () => { hud.ExitToMainMenu = false; hud.AttemptExit(exitDialog.gameObject); })
            });

            // Each name must match a Hud field exactly, with or without the leading underscore as
            // written here. Each value must fit that field's type.
            Kit.Set(hud,
                "_pauseMenu", pauseMenu,
                "_nameBox", nameBox,
                "_messageBox", messageBox,
                "_radialMenu", radialMenu,
                "_inventoryBar", inventoryBar,
                "_abilityBar", abilityBar,
                "_deviceSlot", deviceSlot,
                "_hintButton", hintButton,
                "_pauseMenuButton", menuButton.GetComponent<Image>(),
                "_titleSafe", titleSafe,
                "_backButton", back,
                "_showUIButton", showUi,
                "_heroPortraitBar", portraitBar,
                "_optionsDialog", options,
                "_exitVerifyDialog", exitDialog,
                "_saveGameDialog", saveDialog,
                "LoadGameDialog", loadDialog,
                "NameInputPrefab", BuildNameInputPrefab(),
                "_clickCatcher", clickCatcher.AddComponent<ClickCatcher>(),
                "_modalShield", modalShield,
                "_tutorialSpawner", Kit.Add<TutorialSpawner>(Kit.Ui("Tutorials", hudRoot), "_tutorialVideoCamera", uiCamera),
                "_chalkboardManager", Kit.Ui("Chalkboard", hudRoot, false).AddComponent<ChalkboardManager>(),
                "_popupZoomManager", BuildPopupZoom(hudRoot),
                "ConversationParent", Kit.Ui("Conversations", hudRoot).transform,
                "CourtRecordParent", Kit.Ui("Court Records", hudRoot).transform,
                "CourtRecordTemplate", BuildCourtRecordTemplate(),
                "CourtTrialButtons", BuildTrialButtons(hudRoot),
                "ChittrHandle", BuildChittr(hudRoot),
                "ScreenVFX", BuildScreenVfx(hudRoot),
                "_portraitClickyHighlight", portraitHighlight,
                "_debugMenu", BuildDebugSearchMenu(hudRoot),
                "DebugCameraMenu", BuildDebugCameraMenu(hudRoot));
            // These run only after every field above is set, and each receives the finished Hud.
            BuildInteractionHud(hud);
            BuildSceneFlowHud(hud);
            BuildConversationHud(hud);
            return hud;
        }

        /// <summary>
        /// Builds the bar's background, its scroll area and its two arrow buttons, and wires them
        /// together.
        /// </summary>
        private static InventoryBar BuildInventoryBar(Transform parent)
        {
            GameObject go = Kit.Ui("Inventory Bar", parent);
            Image bar = Kit.Image("Inventory Background", go.transform);
            Kit.Add<HUDImageSwapper>(bar.gameObject, "sprites", HudThemeSprites("Inventory Background"));
            ScrollRect scroll = Kit.Ui("Inventory Scroll", go.transform).AddComponent<ScrollRect>();
            scroll.horizontalScrollbar = Kit.Ui("Inventory Scrollbar", go.transform).AddComponent<Scrollbar>();
            Transform slots = Kit.Ui("Inventory Slots", scroll.transform).transform;
            // The scroller and the bar are added before the arrow buttons, because the buttons
            // bind methods of both.
            InventoryScroller scroller = Kit.Add<InventoryScroller>(go, "scroller", scroll);
            InventoryBar inventoryBar = Kit.Add<InventoryBar>(go);
            // Each arrow carries two listeners: the bar's OnUpClick or OnDownClick first, then the
            // scroller's move. Left acts as the bar's up button and right as its down button.
            Button left = Kit.Button("Inventory Left", go.transform, "<", inventoryBar.OnUpClick);
            left.onClick.AddListener(scroller.ScrollLeft);
            Button right = Kit.Button("Inventory Right", go.transform, ">", inventoryBar.OnDownClick);
            right.onClick.AddListener(scroller.ScrollRigt);
            // The slot prefab is built fresh here, and the bar gets one slot sprite per theme.
            return Kit.Set(inventoryBar,
                "bar", bar,
                "_upButton", left,
                "_downButton", right,
                "_slotContainer", slots,
                "_inventorySlotPrefab", BuildInventorySlotPrefab(),
                "scroller", scroller,
                "inventorySlotSprites", HudThemeSprites("Inventory Slot"));
        }

        private static InventorySlot BuildInventorySlotPrefab()
        {
            // Every template in this file (inventory slot, name input dialog, testimony dot, save
            // entry) is built with no parent between Engine.BeginAssets and Engine.EndAssets.
            Engine.BeginAssets();
            GameObject go = Kit.Ui("Inventory Slot", null);
            go.AddComponent<Button>();
            go.AddComponent<Animator>();
            Image frame = Kit.Image("Frame", go.transform);
            // The icon sits inside the frame, while the quantity label, the hidden selection
            // indicator and the target marker sit on the slot root.
            InventorySlot slot = Kit.Add<InventorySlot>(go,
                "_icon", Kit.Image("Icon", frame.transform),
                "_qtyLabel", HudLabel("Quantity", go.transform),
                "_frame", frame,
                "selectedIndicator", Kit.Ui("Selected", go.transform, false),
                "_targetMarker", Kit.Image("Target Marker", go.transform));
            Engine.EndAssets();
            return slot;
        }

        private static AbilityBar BuildAbilityBar(Transform parent)
        {
            GameObject go = Kit.Ui("Ability Bar", parent);
            Image background = Kit.Image("Ability Background", go.transform);
            HUDImageSwapper swapper = Kit.Add<HUDImageSwapper>(background.gameObject, "sprites", HudThemeSprites("Ability Bar"));
            // One controller is shared by all four slot animators.
            RuntimeAnimatorController controller = AnimatorData.Toggle("Ability Slot", "Empty", "Assigned", "Assigned");
            AbilitySlot[] slots = new AbilitySlot[HudAbilitySlots];
            Sprite[] earth = new Sprite[HudAbilitySlots + 1];
            Sprite[] alternia = new Sprite[HudAbilitySlots + 1];
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject slot = Kit.Ui("Ability " + (i + 1), go.transform);
                slot.AddComponent<Button>();
                slot.AddComponent<Animator>().runtimeAnimatorController = controller;
                // Each slot's selection indicator starts inactive and takes its name from the
                // slot, for example "Ability 1 Selected".
                slots[i] = Kit.Add<AbilitySlot>(slot, "_icon", Kit.Image("Icon", slot.transform), "selectedIndicator", Kit.Ui(slot.name + " Selected", slot.transform, false));
            }
            // Runs up to HudAbilitySlots inclusive, filling five sprites per theme: Earth Ability
            // Bar 0 to 4, and the same for Alternia.
            for (int i = 0; i <= HudAbilitySlots; i++)
            {
                earth[i] = Kit.Sprite("Earth Ability Bar " + i);
                alternia[i] = Kit.Sprite("Alternia Ability Bar " + i);
            }
            return Kit.Add<AbilityBar>(go,
                "AbilityBackground", background,
                "_abilitySlots", slots,
                "_earthAbilityBarSprites", earth,
                "_alterniaAbilityBarSprites", alternia,
                "_abilityBarImageSwapper", swapper);
        }

        private static DeviceSlot BuildDeviceSlot(Transform parent)
        {
            GameObject go = Kit.Ui("Device", parent);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<Animator>().runtimeAnimatorController = AnimatorData.Toggle("Device Slot", "Empty", "Assigned", "Assigned");
            // The plain frame starts active and the lit frame starts inactive.
            return Kit.Add<DeviceSlot>(go,
                "frameDisabled", Kit.Image("Device Frame", go.transform).gameObject,
                "frameEnabled", Kit.Image("Device Frame Lit", go.transform, false).gameObject);
        }

        private static HeroPortraitBar BuildPortraitBar(Transform parent, out GameObject highlight)
        {
            GameObject go = Kit.Ui("Hero Portraits", parent);
            // The controller starts with an Idle state and the HUD int parameter; the loop below
            // adds two more parameters per hero.
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Hero Portraits" };
            controller.AddState("Idle", 1f, true);
            controller.AddParameter("HUD", AnimatorControllerParameterType.Int);
            Animator animator = go.AddComponent<Animator>();
            HeroPortraitBar bar = Kit.Add<HeroPortraitBar>(go);
            // The order Joey, Jude, Xefros fixes each button's index and the parameter names.
            string[] heroes = { HeroNum.Joey.ToString(), HeroNum.Jude.ToString(), HeroNum.Xefros.ToString() };
            HeroPortraitBar.HeroSlotData[] slots = new HeroPortraitBar.HeroSlotData[heroes.Length];
            for (int i = 0; i < heroes.Length; i++)
            {
                // A copy of the loop counter, so each click lambda keeps its own index. Capturing
                // i directly would give every button the value 3 that i has once the loop ends.
                int index = i;
                // For i = 1 this adds "1Available" and "JudeSelected": availability is keyed by
                // index, and selection by hero name.
                controller.AddParameter(i + "Available", AnimatorControllerParameterType.Bool);
                controller.AddParameter(heroes[i] + "Selected", AnimatorControllerParameterType.Bool);
                slots[i] = new HeroPortraitBar.HeroSlotData { HeroButton = Kit.Button(heroes[i] + " Portrait", go.transform, heroes[i], () => bar.OnSwitchHeroClick(index)) };
            }
            Kit.Set(bar, "_heroSlots", slots);
            // The controller is assigned only after all its parameters exist.
            animator.runtimeAnimatorController = controller;
            // Names the HUD int parameter added above.
            Kit.Add<HUDAnimSwap>(go, "variableName", "HUD");
            Kit.Button("Look", go.transform, "Look", bar.Look);
            GameObject frames = Kit.Ui("Portrait Frames", go.transform);
            // Two frames in theme order, Earth then Alternia.
            Kit.Add<HudChildSwapper>(frames, "childViews", new[] { Kit.Image("Earth Portrait Frame", frames.transform).gameObject, Kit.Image("Alternia Portrait Frame", frames.transform).gameObject });
            Image highlightImage = Kit.Image("Portrait Highlight", go.transform, false);
            highlightImage.sprite = Kit.Sprite("Portrait Highlight");
            highlight = highlightImage.gameObject;
            return bar;
        }

        /// <summary>
        /// Returns the root's Image, which the Hud takes as _hintButton. The HintButton component
        /// holds a separate hint set for each of the three heroes.
        /// </summary>
        private static Image BuildHintButton(Transform parent)
        {
            GameObject go = Kit.Ui("Hint", parent);
            Image image = go.AddComponent<Image>();
            Kit.Add<HintButton>(go,
                "_icon", Kit.Image("Hint Icon", go.transform),
                "_hints", InteractionData.JoeyHints,
                "_judeHints", InteractionData.JudeHints,
                "_xefrosHints", InteractionData.XefrosHints);
            // Two zero offsets, one per theme entry.
            Kit.Add<HUDTransformSwapper>(go, "transformAdjustments", new[] { Vector3.zero, Vector3.zero });
            return image;
        }

        private static RadialMenu BuildRadialMenu(Transform parent)
        {
            GameObject go = Kit.Ui("Radial Menu", parent);
            go.AddComponent<CanvasGroup>();
            RadialMenu menu = go.AddComponent<RadialMenu>();
            RadialMenuButton[] buttons = new RadialMenuButton[4];
            for (int i = 0; i < buttons.Length; i++)
            {
                // The verb labels start empty.
                Button button = Kit.Button("Verb " + (i + 1), go.transform, "");
                buttons[i] = Kit.Add<RadialMenuButton>(button.gameObject, "_labelText", button.GetComponentInChildren<TextMeshProUGUI>(true));
                // Each click first runs the button's OnClick and then the menu's click noise.
                button.onClick.AddListener(buttons[i].OnClick);
                button.onClick.AddListener(menu.DoClickNoise);
            }
            // The open and close clips are 4410 samples at 44100 Hz, 0.1 s each; the hover and
            // click clips are 2205 samples, 0.05 s each.
            return Kit.Set(menu,
                "_buttons", buttons,
                "_width", 300,
                "_height", 300,
                "OpenNoise", AudioClip.Create("Radial Open", 4410, 1, 44100, false),
                "HoverNoise", AudioClip.Create("Radial Hover", 2205, 1, 44100, false),
                "ClickNoise", AudioClip.Create("Radial Click", 2205, 1, 44100, false),
                "CloseNoise", AudioClip.Create("Radial Close", 4410, 1, 44100, false));
        }

        private static OptionsDialog BuildOptionsDialog(Transform parent, Hud hud)
        {
            GameObject go = Kit.Ui("Options Dialog", parent, false);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Image>();
            OptionsDialog options = go.AddComponent<OptionsDialog>();
            Kit.Text("Options Title", go.transform, "Options");
            Button audioTab = Kit.Button("Audio", go.transform, "Audio", options.OnAudioTabClick);
            Button videoTab = Kit.Button("Video", go.transform, "Video", options.OnVideoTabClick);
            Button close = Kit.Button("Close Options", go.transform, "Close", options.OnClose);
            // The Close button gets two tint blocks, white and green, one per theme entry.
            Kit.Add<HUDButtonColorSwapper>(close.gameObject, "buttonColors", new[] { Tint(Color.white), Tint(Color.green) });

            // The audio group starts visible and the video group hidden.
            GameObject audioTabObjs = Kit.Ui("Audio Settings", go.transform);
            // The listeners drop the new value and call a handler that takes no arguments.
            Toggle soundOn = HudToggle("Sound On", audioTabObjs.transform, _ => options.SoundOnToggleChanged());
            Slider music = HudSlider("Music Volume", audioTabObjs.transform, _ => options.MusicVolumeSliderChanged());
            Slider effects = HudSlider("Effects Volume", audioTabObjs.transform, _ => options.EffectsVolumeSliderChanged());

            GameObject videoTabObjs = Kit.Ui("Video Settings", go.transform, false);
            Toggle vsync = HudToggle("VSync", videoTabObjs.transform, _ => options.OnVsyncChanged());
            Toggle windowed = HudToggle("Windowed", videoTabObjs.transform, _ => options.OnWindowedModeChanged());
            GameObject resolutions = Kit.Ui("Resolutions", videoTabObjs.transform);
            // Both resolution dropdowns call the same handler. The swapper shows one per theme
            // entry, Earth first.
            Dropdown earthResolution = HudDropdown("Resolution", resolutions.transform, options.OnResolutionChanged);
            Dropdown altResolution = HudDropdown("Alternia Resolution", resolutions.transform, options.OnResolutionChanged);
            Kit.Add<HudChildSwapper>(resolutions, "childViews", new[] { earthResolution.gameObject, altResolution.gameObject });

            // The confirm panel starts hidden.
            GameObject confirm = Kit.Ui("Video Confirm", go.transform, false);
            Kit.Text("Video Confirm Text", confirm.transform, "Keep these video settings? They revert in 10 seconds.");
            Kit.Button("Keep Changes", confirm.transform, "Keep Changes", options.OnChangesConfirm);
            Kit.Button("Revert", confirm.transform, "Revert", options.OnCancel);

            // Tab buttons are given as their Image, along with active and inactive sprites for
            // each tab.
            return Kit.Set(options,
                "_hud", hud,
                "_soundOnToggle", soundOn,
                "_musicVolumeSlider", music,
                "_effectsVolumeSlider", effects,
                "_closeButton", close.GetComponent<Image>(),
                "_vsyncToggle", vsync,
                "_windowedModeToggle", windowed,
                "_earthResolutionDropdown", earthResolution,
                "_altResolutionDropdown", altResolution,
                "_videoTabButton", videoTab.GetComponent<Image>(),
                "_videoTabActive", Kit.Sprite("Video Tab Active"),
                "_videoTabDisabled", Kit.Sprite("Video Tab"),
                "_audioTabFrame", Kit.Sprite("Audio Frame"),
                "_audioTabObjs", audioTabObjs,
                "_videoTabFrame", Kit.Sprite("Video Frame"),
                "_videoTabObjs", videoTabObjs,
                "_audioTabButton", audioTab.GetComponent<Image>(),
                "_audioTabActive", Kit.Sprite("Audio Tab Active"),
                "_audioTabDisabled", Kit.Sprite("Audio Tab"),
                "_confirmChangesDialog", confirm);
        }

        private static SaveGameDialog BuildSaveDialog(Transform parent, Hud hud)
        {
            GameObject go = Kit.Ui("Save Game Dialog", parent, false);
            go.AddComponent<CanvasGroup>();
            SaveGameDialog dialog = go.AddComponent<SaveGameDialog>();
            Kit.Text("Save Game Title", go.transform, "Save Game");
            Transform entries = HudSaveList("Save", go.transform);
            InputField typeIn = HudInput("Save Name", go.transform);
            typeIn.onValueChanged.AddListener(dialog.OnTypeInChanged);
            Button save = Kit.Button("Save", go.transform, "Save", dialog.OnSave);
            Button delete = Kit.Button("Delete", go.transform, "Delete", dialog.OnDelete);
            // Cancel hides the dialog and then returns the Hud to its default state.
            Button cancel = Kit.Button("Cancel", go.transform, "Cancel", () => { hud.HidePopupDialog(dialog); hud.ReturnToDefaultState(); });
            GameObject overwrite = Kit.Ui("Overwrite Dialog", go.transform, false);
            Kit.Text("Overwrite Text", overwrite.transform, "A save with this name exists. Overwrite it?");
            // The overwrite panel is hidden before ForceSave runs.
            Kit.Button("Overwrite", overwrite.transform, "Overwrite", () => { overwrite.SetActive(false); dialog.ForceSave(); });
            Kit.Button("Don't Overwrite", overwrite.transform, "Don't Overwrite", () => overwrite.SetActive(false));
            // The Save button fills both _actionButton and _saveButton.
            return Kit.Set(dialog,
                "_actionButton", save,
                "_entryPrefab", HudSaveEntryPrefab(),
                "_deleteButton", delete,
                "_entryContainer", entries,
                "_typeInBox", typeIn,
                "_cancelButton", cancel,
                "_saveButton", save,
                "_overwriteDialog", overwrite);
        }

        private static LoadGameDialog BuildLoadDialog(Transform parent, Hud hud, ButtonMenu pauseMenu)
        {
            GameObject go = Kit.Ui("Load Game Dialog", parent, false);
            go.AddComponent<CanvasGroup>();
            LoadGameDialog dialog = go.AddComponent<LoadGameDialog>();
            Kit.Text("Load Game Title", go.transform, "Load Game");
            Transform entries = HudSaveList("Load", go.transform);
            GameObject buttonBar = Kit.Ui("Load Buttons", go.transform);
            Button load = Kit.Button("Load", buttonBar.transform, "Load", dialog.OnInGameLoad);
            Button delete = Kit.Button("Delete Save", buttonBar.transform, "Delete", dialog.OnDelete);
            Kit.Button("Back To Menu", buttonBar.transform, "Back", () => { hud.HidePopupDialog(dialog); hud.ReturnToDefaultState(); });
            // entries.parent is the viewport that HudSaveList made. _contentPanel and
            // _entryContainer get the same transform, and the pause menu is passed as the main
            // menu.
            return Kit.Set(dialog,
                "_buttonBar", buttonBar,
                "_contentPanel", entries,
                "_viewport", entries.parent,
                "_mainMenu", pauseMenu,
                "_actionButton", load,
                "_entryPrefab", HudSaveEntryPrefab(),
                "_deleteButton", delete,
                "_entryContainer", entries);
        }

        private static ExitVerifyDialog BuildExitVerifyDialog(Transform parent, Hud hud)
        {
            GameObject go = Kit.Ui("Exit Verify Dialog", parent, false);
            go.AddComponent<CanvasGroup>();
            ExitVerifyDialog dialog = go.AddComponent<ExitVerifyDialog>();
            Kit.Text("Exit Verify Text", go.transform, "Your progress since the last save will be lost. Exit anyway?");
            GameObject buttons = Kit.Ui("Exit Buttons", go.transform);
            // Exit hides the dialog before ExitScene runs. The ExitToMainMenu flag has already
            // been set by the pause menu button that opened the dialog.
            Kit.Button("Exit Anyway", buttons.transform, "Exit", () => { hud.HidePopupDialog(dialog); hud.ExitScene(); });
            Kit.Button("Don't Exit", buttons.transform, "Cancel", () => hud.HidePopupDialog(dialog));
            return Kit.Set(dialog, "_mouseButtons", buttons);
        }

        /// <summary>
        /// Returns the GameObject rather than the NameInputDialog, for the Hud's NameInputPrefab
        /// field.
        /// </summary>
        private static GameObject BuildNameInputPrefab()
        {
            Engine.BeginAssets();
            GameObject go = Kit.Ui("Name Input Dialog", null);
            go.AddComponent<CanvasGroup>();
            NameInputDialog dialog = go.AddComponent<NameInputDialog>();
            InputField field = HudInput("Name Field", go.transform);
            // The placeholder label sits inside the input field, and OK calls the dialog's OnSave.
            Kit.Set(dialog,
                "_typeInBox", field,
                "_placeholderText", HudLabel("Name Placeholder", field.transform),
                "_saveButton", Kit.Button("Save Name", go.transform, "OK", dialog.OnSave));
            Engine.EndAssets();
            return go;
        }

        private static PopupZoomManager BuildPopupZoom(Transform parent)
        {
            GameObject go = Kit.Ui("Popup Zoom", parent);
            RectTransform start = (RectTransform)Kit.Ui("Popup Drop Start", go.transform).transform;
            // The drop start is 1200 units above the zoom root and the drop end 1200 units below
            // it.
            start.anchoredPosition = new Vector2(0f, 1200f);
            RectTransform end = (RectTransform)Kit.Ui("Popup Drop End", go.transform).transform;
            end.anchoredPosition = new Vector2(0f, -1200f);
            return Kit.Add<PopupZoomManager>(go,
                "PopupSprite", Kit.Image("Popup Image", go.transform),
                "CenteredPos", (RectTransform)Kit.Ui("Popup Center", go.transform).transform,
                "DropInStartPos", start,
                "DropOutEndPos", end);
        }

        private static TrialButtons BuildTrialButtons(Transform parent)
        {
            GameObject go = Kit.Ui("Trial Buttons", parent);
            TrialButtons trial = go.AddComponent<TrialButtons>();
            // The testimony, defense and arrow groups all start hidden.
            GameObject testimony = Kit.Ui("Testimony Buttons", go.transform, false);
            Button press = Kit.Button("Press", testimony.transform, "Hold It!", trial.OnPressButtonClick);
            Kit.Button("Present", testimony.transform, "Present", trial.OnPresentButtonClick);
            GameObject defense = Kit.Ui("Defense Buttons", go.transform, false);
            Kit.Button("Court Record", defense.transform, "Court Record", trial.OnCourtRecordButtonClick);
            Kit.Button("Stand", defense.transform, "Stand", trial.OnStandButtonClick);
            GameObject arrows = Kit.Ui("Testimony Arrows", go.transform, false);
            Button left = Kit.Button("Previous Statement", arrows.transform, "<", trial.OnLeftScrollArrowClick);
            Button right = Kit.Button("Next Statement", arrows.transform, ">", trial.OnRightArrowClick);
            // The dot container sits under the arrows and is active itself.
            GameObject dots = Kit.Ui("Testimony Dots", arrows.transform);
            Image convoImage = Kit.Image("Court Convo Image", go.transform, false);
            Image centeredImage = Kit.Image("Court Centered Convo Image", go.transform, false);
            Engine.BeginAssets();
            // A 24 by 24 dot template whose hidden head image is child 0, which is what Caption is
            // given.
            Image dot = Kit.Image("Testimony Dot", null);
            ((RectTransform)dot.transform).sizeDelta = new Vector2(24f, 24f);
            Kit.Image("Tyzias Head", dot.transform, false);
            Caption(dot, dot.transform.GetChild(0).gameObject, " + Tyzias head");
            Engine.EndAssets();
            trial.CourtTestimonyButtons = testimony;
            trial.CourtPressButton = press;
            trial.CourtDefenseButtons = defense;
            // Court Menu and Trial Hint are created and then hidden straight away. Court Menu
            // calls the same handler as the Court Record button.
            trial.CourtMenuButton = Kit.Button("Court Menu", go.transform, "Court Record", trial.OnCourtRecordButtonClick).gameObject;
            trial.CourtHintButton = Kit.Button("Trial Hint", go.transform, "Hint", trial.OnTrialHintButtonClick).gameObject;
            trial.CourtMenuButton.SetActive(false);
            trial.CourtHintButton.SetActive(false);
            trial.CourtArrowButtons = arrows;
            trial.CourtLeftArrowButton = left;
            trial.CourtRightArrowButton = right;
            trial.CourtConvoImage = convoImage.gameObject;
            trial.CourtConvoIcon = Kit.Image("Court Convo Icon", convoImage.transform);
            trial.CourtCenteredConvoImage = centeredImage.gameObject;
            trial.CourtCenteredConvoIcon = Kit.Image("Court Centered Convo Icon", centeredImage.transform);
            Caption(trial.CourtConvoIcon);
            Caption(trial.CourtCenteredConvoIcon);
            trial.TestimonyIndicatorParent = dots;
            // The dot template and the two sprites below are what the trial uses for its testimony
            // dots.
            trial.InactiveTestimonyDotTemplate = dot.gameObject;
            trial.ActiveTestimonyDotSprite = Kit.Sprite("Testimony Dot Active");
            trial.InactiveTestimonyDotSprite = Kit.Sprite("Testimony Dot");
            return trial;
        }

        private static ChittrHandler BuildChittr(Transform parent)
        {
            GameObject go = Kit.Ui("Chittr", parent);
            ChittrHandler handler = go.AddComponent<ChittrHandler>();
            // The screen starts hidden.
            GameObject screen = Kit.Ui("Chittr Screen", go.transform, false);
            ScrollRect feed = Kit.Ui("Chittr Feed", screen.transform).AddComponent<ScrollRect>();
            feed.verticalScrollbar = Kit.Ui("Chittr Scrollbar", screen.transform).AddComponent<Scrollbar>();
            handler.chittrCanvas = screen;
            // This must be assigned before the Next Chirp button is created, because that line
            // reads handler.ChittrConvoManager to bind its click.
            handler.ChittrConvoManager = Kit.Add<ChittrConversationManager>(screen,
                "ChittrConversationParent", Kit.Ui("Chittr Posts", feed.transform).transform,
                "ChittrContickParent", Kit.Ui("Chittr Conticks", screen.transform).transform,
                "ChittrConvoScrollRect", feed);
            // The profile view starts on Xefros.
            handler.ChittrProfileShower = Kit.Add<ChittrProfileShower>(screen,
                "ProfileParent", Kit.Ui("Chittr Profile", screen.transform).transform,
                "ChirpParent", Kit.Ui("Chittr Chirps", screen.transform).transform, "StartingProfile", ConversationSpeaker.SpeakerIdTypes.XEFROS);
            Kit.Button("Next Chirp", screen.transform, "Next", handler.ChittrConvoManager.OnAdvanceLineClick);
            Kit.Button("Close Chittr", screen.transform, "Close", () => handler.ActivateChittr(false));
            return handler;
        }

        private static ScreenVFXManager BuildScreenVfx(Transform parent)
        {
            GameObject go = Kit.Ui("Screen VFX", parent);
            // One controller is shared by all six effect animators. The Activate trigger moves any
            // state to Play, and Play has a transition back to Idle.
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Screen VFX" };
            AnimatorState idle = controller.AddState("Idle", 1f, true);
            AnimatorState play = controller.AddState("Play", 0.5f);
            controller.AddParameter("Activate", AnimatorControllerParameterType.Trigger);
            controller.AddAnyStateTransition(play, new AnimatorCondition(AnimatorConditionMode.If, "Activate"));
            play.AddTransition(idle, true, 1f);
            // Each effect is an Image child with its own Animator on the shared controller.
            Animator Vfx(string name)
            {
                Animator animator = Kit.Image(name, go.transform).gameObject.AddComponent<Animator>();
                animator.runtimeAnimatorController = controller;
                return animator;
            }
            ScreenVFXManager vfx = go.AddComponent<ScreenVFXManager>();
            vfx.WhiteFlashVFX = Vfx("White Flash");
            vfx.MinorFlashVFX = Vfx("Minor Flash");
            vfx.LongFlashVFX = Vfx("Long Flash");
            vfx.TakeThatVFX = Vfx("Take That");
            vfx.ObjectionVFX = Vfx("Objection");
            vfx.HoldItVFX = Vfx("Hold It");
            return vfx;
        }

        private static DebugSearchMenu BuildDebugSearchMenu(Transform parent)
        {
            GameObject go = Kit.Ui("Debug Search", parent, false);
            go.AddComponent<CanvasGroup>();
            DebugSearchMenu menu = go.AddComponent<DebugSearchMenu>();
            InputField search = HudInput("Debug Search Field", go.transform);
            // The search updates on every change to the field's text.
            search.onValueChanged.AddListener(menu.UpdateSearch);
            // Eight result buttons with no label text of their own; a separate legacy label child
            // is added to each.
            Button[] options = new Button[8];
            for (int i = 0; i < options.Length; i++)
            {
                options[i] = Kit.Button("Debug Option " + (i + 1), go.transform, null);
                HudLabel("Debug Option " + (i + 1) + " Label", options[i].transform);
            }
            return Kit.Set(menu, "optionButtons", options, "searchField", search);
        }

        private static DebugCameraMenu BuildDebugCameraMenu(Transform parent)
        {
            GameObject go = Kit.Ui("Debug Camera", parent, false);
            DebugCameraMenu menu = go.AddComponent<DebugCameraMenu>();
            menu.CameraSizeText = HudInput("Camera Size", go.transform);
            // The size field reacts when editing ends, not on each keystroke. The slider and
            // toggle listeners drop their values.
            menu.CameraSizeText.onEndEdit.AddListener(_ => menu.OnCameraInputFieldChange());
            menu.CameraSizeSlider = HudSlider("Camera Size Slider", go.transform, _ => menu.OnCameraSliderSizeChange());
            menu.UnlockCamera = HudToggle("Unlock Camera", go.transform, _ => menu.OnUnlockCameraToggled());
            menu.CameraSpeed = HudInput("Camera Speed", go.transform);
            Kit.Button("Load BG Override", go.transform, "Load BG Override", menu.OnLoadBGOverrideClick);
            Kit.Button("Debug New Game", go.transform, "Debug New Game", menu.OnDebugNewGameClick);
            return menu;
        }

        // A theme's colours for every state of a button or scrollbar.
        private static ColorBlock Tint(Color colour)
        {
            return new ColorBlock { normalColor = colour, highlightedColor = colour, pressedColor = colour, disabledColor = colour };
        }

        /// <summary>
        /// Builds a list with scrollbar and viewport children and an entries object under the
        /// viewport. It returns the entries, so entries.parent is the viewport.
        /// </summary>
        private static Transform HudSaveList(string prefix, Transform parent)
        {
            ScrollRect list = Kit.Ui(prefix + " Slots", parent).AddComponent<ScrollRect>();
            list.verticalScrollbar = Kit.Ui(prefix + " Scrollbar", list.transform).AddComponent<Scrollbar>();
            // The scrollbar gets two tint blocks, white then green.
            Kit.Add<HUDScrollColorSwapper>(list.verticalScrollbar.gameObject, "colors", new[] { Tint(Color.white), Tint(Color.green) });
            Transform viewport = Kit.Ui(prefix + " Viewport", list.transform).transform;
            return Kit.Ui(prefix + " Entries", viewport).transform;
        }

        private static SaveGameDialogEntry HudSaveEntryPrefab()
        {
            Engine.BeginAssets();
            GameObject go = Kit.Ui("Save Entry", null);
            go.AddComponent<Image>();
            // The toggle sits on the entry root alongside its Image.
            SaveGameDialogEntry entry = Kit.Add<SaveGameDialogEntry>(go,
                "saveSlotText", HudLabel("Entry Slot", go.transform),
                "_label", HudLabel("Entry Name", go.transform),
                "_TimeText", HudLabel("Entry Time", go.transform),
                "_previewImage", Kit.Image("Entry Preview", go.transform),
                "_toggle", go.AddComponent<Toggle>());
            Engine.EndAssets();
            return entry;
        }

        private static Text HudLabel(string name, Transform parent)
        {
            // Makes a legacy UI Text, the type that InputField.textComponent and
            // Dropdown.captionText take.
            return Kit.Ui(name, parent).AddComponent<Text>();
        }

        private static Toggle HudToggle(string name, Transform parent, UnityAction<bool> onChanged)
        {
            Toggle toggle = Kit.Ui(name, parent).AddComponent<Toggle>();
            toggle.gameObject.AddComponent<Image>();
            Kit.Text(name + " Label", toggle.transform, name);
            toggle.onValueChanged.AddListener(onChanged);
            return toggle;
        }

        private static Slider HudSlider(string name, Transform parent, UnityAction<float> onChanged)
        {
            Slider slider = Kit.Ui(name, parent).AddComponent<Slider>();
            Kit.Text(name + " Label", slider.transform, name);
            slider.onValueChanged.AddListener(onChanged);
            return slider;
        }

        private static InputField HudInput(string name, Transform parent)
        {
            InputField field = Kit.Ui(name, parent).AddComponent<InputField>();
            field.gameObject.AddComponent<Image>();
            // The field's own label child becomes its text component.
            field.textComponent = HudLabel(name + " Text", field.transform);
            return field;
        }

        private static Dropdown HudDropdown(string name, Transform parent, UnityAction<int> onChanged)
        {
            Dropdown dropdown = Kit.Ui(name, parent).AddComponent<Dropdown>();
            dropdown.gameObject.AddComponent<Image>();
            dropdown.captionText = HudLabel(name + " Caption", dropdown.transform);
            dropdown.onValueChanged.AddListener(onChanged);
            return dropdown;
        }

        private static Sprite[] HudThemeSprites(string name)
        {
            // For example, "Menu Button" gives the sprites "Earth Menu Button" and "Alternia Menu
            // Button".
            return new[] { Kit.Sprite(HudThemes[0] + " " + name), Kit.Sprite(HudThemes[1] + " " + name) };
        }
    }
}
