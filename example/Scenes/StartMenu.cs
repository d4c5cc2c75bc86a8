// The "Start Menu" scene: New Game (Episode 1 import prompt), Load, Options and Quit, wired as the scene's buttons and menu animator would be.
using AdventureCore;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the start menu under one canvas. The ButtonMenu is created first because both
        /// load dialogs receive it, and the main buttons are assigned last because their handlers
        /// capture the Episode 1 prompt, the load dialog and the options panel built in between.
        /// </summary>
        static void BuildStartMenu()
        {
            GameObject canvas = Kit.Ui("Start Menu Canvas", null);
            canvas.AddComponent<Canvas>();
            // This animator sits on the canvas root and runs the controller from
            // StartMenuController. Every main-menu button fires its "Hide Main Menu" trigger
            // before it opens its own panel.
            Animator menuAnimator = canvas.AddComponent<Animator>();
            menuAnimator.runtimeAnimatorController = StartMenuController();

            // The animator's state behaviours find these objects by the same name strings ("Main
            // Menu Buttons", "Start Menu Load Dialog", "Start Menu Options"), so renaming any of
            // them here also means changing it in StartMenuController.
            GameObject mainMenu = Kit.Ui("Main Menu Buttons", canvas.transform);
            ButtonMenu buttonMenu = mainMenu.AddComponent<ButtonMenu>();

            // The prompt is built with the false flag, and the New Game button is what sets it
            // active. Its Accept and Decline buttons call straight into the dialog component on
            // it.
            LoadEp1SaveDialog ep1Prompt = Kit.Ui("Episode 1 Prompt", canvas.transform, false).AddComponent<LoadEp1SaveDialog>();
            GameObject ep1Box = Kit.Ui("Episode 1 Dialog Box", ep1Prompt.transform);
            Kit.Text("Episode 1 Question", ep1Box.transform, "Do you have a finished Hiveswap Act 1 save to import?");
            Kit.Button("Accept", ep1Box.transform, "Accept", ep1Prompt.AcceptAct1SaveLoad);
            Kit.Button("Decline", ep1Box.transform, "Decline", ep1Prompt.DeclineAct1SaveLoad);
            ep1Prompt.Ep1LoadDialogBox = ep1Box;
            // The Episode 1 load dialog is built with actOneLoad true and placed under the prompt.
            // Its Back button calls CleanupAct1Load rather than firing the menu trigger, because
            // the animator has no state for this dialog.
            ep1Prompt.Ep1LoadDialog = BuildStartMenuLoadDialog("Episode 1 Load Dialog", ep1Prompt.transform, true, buttonMenu, ep1Prompt.CleanupAct1Load);

            // The regular load dialog goes back by firing "Show Main Menu". That state turns the
            // main buttons back on and turns this dialog and the options panel off.
            LoadGameDialog loadDialog = BuildStartMenuLoadDialog("Start Menu Load Dialog", canvas.transform, false, buttonMenu, () => menuAnimator.SetTrigger("Show Main Menu"));
            GameObject options = BuildStartMenuOptions(canvas.transform, menuAnimator);

            // The _buttons field is filled by name. Quit is bound directly to Application.Quit,
            // and each of the other three hides the menu and activates one panel.
            Kit.Set(buttonMenu, "_buttons", new[]
            {
                Kit.Button("New Game", mainMenu.transform, "New Game", () => { menuAnimator.SetTrigger("Hide Main Menu"); ep1Prompt.gameObject.SetActive(true); }),
                Kit.Button("Load", mainMenu.transform, "Load", () => { menuAnimator.SetTrigger("Hide Main Menu"); loadDialog.gameObject.SetActive(true); }),
                Kit.Button("Options", mainMenu.transform, "Options", () => { menuAnimator.SetTrigger("Hide Main Menu"); options.SetActive(true); }),
                Kit.Button("Quit", mainMenu.transform, "Quit", Application.Quit)
            });
        }

        // The menu animator: "Show Main Menu" shows the main menu and closes the load and options dialogs, "Hide Main Menu" hides it.
        static RuntimeAnimatorController StartMenuController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Start Menu" };
            controller.AddParameter("Show Main Menu", AnimatorControllerParameterType.Trigger);
            controller.AddParameter("Hide Main Menu", AnimatorControllerParameterType.Trigger);
            AnimatorState shown = controller.AddState("Main Menu");
            shown.behaviours.Add(SetEnabled("Main Menu Buttons", true));
            shown.behaviours.Add(SetEnabled("Start Menu Load Dialog", false));
            shown.behaviours.Add(SetEnabled("Start Menu Options", false));
            AnimatorState hidden = controller.AddState("Main Menu Hidden");
            hidden.behaviours.Add(SetEnabled("Main Menu Buttons", false));
            // Both transitions come from any state, so either trigger works from either state.
            // Firing "Show Main Menu" while already shown enters the shown state again and
            // reapplies its three behaviours.
            controller.AddAnyStateTransition(shown, new AnimatorCondition(AnimatorConditionMode.If, "Show Main Menu"));
            controller.AddAnyStateTransition(hidden, new AnimatorCondition(AnimatorConditionMode.If, "Hide Main Menu"));
            return controller;
        }

        /// <summary>
        /// Each call makes a separate asset named from its arguments, e.g. ("Start Menu Options",
        /// false) gives "Set Start Menu Options False".
        /// </summary>
        static SetObjectEnabledInScene SetEnabled(string objectName, bool enable)
        {
            return Kit.Asset<SetObjectEnabledInScene>("Set " + objectName + " " + enable, "objName", objectName, "objTag", "", "enable", enable);
        }

        /// <summary>
        /// This is called twice, once for the Episode 1 dialog and once for the start menu's own
        /// load dialog. Each call builds its own scroll list, button bar and save-entry prefab. The
        /// back callback is wired only to the Back button.
        /// </summary>
        static LoadGameDialog BuildStartMenuLoadDialog(string name, Transform parent, bool actOneLoad, ButtonMenu mainMenu, UnityEngine.Events.UnityAction back)
        {
            GameObject go = Kit.Ui(name, parent, false);
            GameObject scroll = Kit.Ui("Save List", go.transform);
            GameObject viewport = Kit.Ui("Viewport", scroll.transform);
            GameObject content = Kit.Ui("Content", viewport.transform);
            Kit.Add<ScrollRect>(scroll, "verticalScrollbar", Kit.Ui("Scrollbar", scroll.transform).AddComponent<Scrollbar>());
            GameObject buttonBar = Kit.Ui("Button Bar", go.transform, false);
            // The component is added before Kit.Set because the Load and Delete buttons bind the
            // instance's OnLoad and OnDelete methods.
            LoadGameDialog dialog = go.AddComponent<LoadGameDialog>();
            // Fields are assigned as name-value pairs. The names must match LoadGameDialog's field
            // names exactly, and new entries are placed under the Content object inside the
            // Viewport.
            Kit.Set(dialog, "_actOneLoad", actOneLoad, "_buttonBar", buttonBar, "_contentPanel", content.GetComponent<RectTransform>(),
                "_viewport", viewport.GetComponent<RectTransform>(), "_mainMenu", mainMenu, "_entryPrefab", SaveEntryPrefab(), "_entryContainer", content.transform,
                "_actionButton", Kit.Button("Load Save", buttonBar.transform, "Load", dialog.OnLoad),
                "_deleteButton", Kit.Button("Delete Save", buttonBar.transform, "Delete", dialog.OnDelete));
            Kit.Button("Back", buttonBar.transform, "Back", back);
            return dialog;
        }

        /// <summary>
        /// This is built inside the BeginAssets/EndAssets bracket with no parent, as a template
        /// rather than part of the scene. Each call returns a new entry.
        /// </summary>
        static SaveGameDialogEntry SaveEntryPrefab()
        {
            Engine.BeginAssets();
            GameObject go = Kit.Ui("Save Entry", null);
            SaveGameDialogEntry entry = Kit.Add<SaveGameDialogEntry>(go, "_toggle", go.AddComponent<Toggle>(),
                "saveSlotText", Kit.Ui("Slot", go.transform).AddComponent<Text>(), "_label", Kit.Ui("Name", go.transform).AddComponent<Text>(),
                "_TimeText", Kit.Ui("Time", go.transform).AddComponent<Text>(), "_previewImage", Kit.Image("Preview", go.transform));
            // Submitting the entry, as well as toggling it, reaches the entry through its
            // OnSubmit.
            go.AddComponent<SubmitTrigger>().Submit.AddListener(entry.OnSubmit);
            Engine.EndAssets();
            return entry;
        }

        static GameObject BuildStartMenuOptions(Transform parent, Animator menuAnimator)
        {
            GameObject go = Kit.Ui("Start Menu Options", parent, false);
            go.AddComponent<Image>();
            OptionsStartMenu options = go.AddComponent<OptionsStartMenu>();
            GameObject audioTab = Kit.Ui("Audio Settings", go.transform);
            // The audio tab starts out active, while the video tab and the confirm box are built
            // with the false flag. The tab buttons and their sprites in Kit.Set let
            // OptionsStartMenu switch between them.
            GameObject videoTab = Kit.Ui("Video Settings", go.transform, false);
            GameObject confirm = Kit.Ui("Confirm Video Changes", go.transform, false);
            Kit.Text("Confirm Question", confirm.transform, "Keep these video settings?");
            Kit.Button("Keep Changes", confirm.transform, "Keep Changes", options.OnChangesConfirm);
            Kit.Button("Revert Changes", confirm.transform, "Revert", options.OnCancel);

            Toggle soundOn = OptionToggle("Sound On", audioTab.transform, options.SoundOnToggleChanged);
            Slider musicVolume = OptionSlider("Music Volume", audioTab.transform, options.MusicVolumeSliderChanged);
            Slider effectsVolume = OptionSlider("Effects Volume", audioTab.transform, options.EffectsVolumeSliderChanged);
            // The effects slider has two listeners, so each value change both updates the volume
            // and plays the blip.
            effectsVolume.onValueChanged.AddListener(v => options.PlayEffectsSliderBlip());
            Toggle vsync = OptionToggle("Vsync", videoTab.transform, options.OnVsyncChanged);
            // This writes the toggle's backing field by name instead of the isOn property. The
            // toggle therefore starts on without going through the property setter that would
            // notify the OnVsyncChanged listener added just above.
            Kit.Set(vsync, "m_IsOn", true);
            Toggle windowed = OptionToggle("Windowed Mode", videoTab.transform, options.OnWindowedModeChanged);
            Dropdown resolution = Kit.Ui("Resolution", videoTab.transform).AddComponent<Dropdown>();
            resolution.captionText = Kit.Ui("Resolution Caption", resolution.transform).AddComponent<Text>();
            // Unlike the toggles and sliders, the dropdown passes its selected index straight to
            // OnResolutionChanged.
            resolution.onValueChanged.AddListener(options.OnResolutionChanged);

            // The blip clip is mono at 44100 Hz with 4410 samples, which makes it 4410 / 44100 =
            // 0.1 seconds long. The close button is stored as its GameObject, while the tab
            // buttons are stored as their Image so their sprites can be swapped.
            Kit.Set(options, "_soundOnToggle", soundOn, "_musicVolumeSlider", musicVolume, "_effectsVolumeSlider", effectsVolume,
                "_vsyncToggle", vsync, "_windowedModeToggle", windowed, "_resolutionDropdown", resolution,
                "_closeButton", Kit.Button("Close Options", go.transform, "Close", options.OnClose).gameObject,
                "_audioTabObjs", audioTab, "_videoTabObjs", videoTab, "_confirmChangesDialog", confirm, "_mainMenuAnimator", menuAnimator,
                "_audioTabFrame", Kit.Sprite("Audio Tab Frame"), "_videoTabFrame", Kit.Sprite("Video Tab Frame"),
                "_audioTabButton", Kit.Button("Audio", go.transform, "Audio", options.OnAudioTabClick).GetComponent<Image>(),
                "_videoTabButton", Kit.Button("Video", go.transform, "Video", options.OnVideoTabClick).GetComponent<Image>(),
                "_audioTabActive", Kit.Sprite("Audio Tab Active"), "_audioTabDisabled", Kit.Sprite("Audio Tab Disabled"),
                "_videoTabActive", Kit.Sprite("Video Tab Active"), "_videoTabDisabled", Kit.Sprite("Video Tab Disabled"),
                "_effectsSliderBlip", AudioClip.Create("Slider Blip", 4410, 1, 44100, false));
            return go;
        }

        /// <summary>
        /// The toggle's new bool is dropped, and the handler is called with no arguments.
        /// </summary>
        static Toggle OptionToggle(string name, Transform parent, UnityEngine.Events.UnityAction onChange)
        {
            Toggle toggle = Kit.Ui(name, parent).AddComponent<Toggle>();
            Kit.Text(name + " Label", toggle.transform, name);
            toggle.onValueChanged.AddListener(on => onChange());
            return toggle;
        }

        /// <summary>
        /// As with OptionToggle, the slider's new value is dropped, and the handler is called with
        /// no arguments.
        /// </summary>
        static Slider OptionSlider(string name, Transform parent, UnityEngine.Events.UnityAction onChange)
        {
            Slider slider = Kit.Ui(name, parent).AddComponent<Slider>();
            Kit.Text(name + " Label", slider.transform, name);
            slider.onValueChanged.AddListener(v => onChange());
            return slider;
        }
    }
}
