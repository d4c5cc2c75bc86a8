// The host: what the Unity player does. It registers the scenes, runs frames and passes the player's input on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AdventureHost
{
    /// <summary>
    /// Plays the game through text commands. Each input helper fires one event and then steps the
    /// engine, so the game sees the input on the next frame.
    /// </summary>
    public static class Host
    {
        // The canvas open in the Unity editor's Node Editor window, which the host plays.
        private static NodeCanvas _editedCanvas;

        /// <summary>
        /// Resets the engine and closes any open editor. Scenes are registered before the first
        /// load, and the 0.1 s wait gives the loaded scene time to start.
        /// </summary>
        public static void Start(string firstScene = Scenes.GlobalModule)
        {
            Engine.Reset();
            _editedCanvas = null;
            Scenes.Register();
            SceneManager.LoadScene(firstScene, LoadSceneMode.Single);
            Wait(0.1f);
        }

        public static void Wait(float seconds)
        {
            Engine.Run(seconds);
        }

        /// <summary>
        /// Returns false when nothing has that name, there is no EventSystem, or no handler takes
        /// the click. The frame is stepped in every case.
        /// </summary>
        public static bool Click(string name, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            GameObject target = Find(name);
            bool taken = target != null && EventSystem.current != null && EventSystem.current.SendPointerClick(target, button);
            Engine.Step();
            return taken;
        }

        // A click with the mouse at a screen point (pixels), for code that reads Input.mousePosition.
        public static bool Click(string name, Vector2 screenPoint)
        {
            // The mouse position is set before the click so that handlers reading
            // Input.mousePosition see it.
            Input.mousePosition = screenPoint;
            return Click(name);
        }

        // Types at the end of the selected input field (a click on the field selects it), as the keyboard would.
        public static bool Type(string text)
        {
            // Only the currently selected object is typed into. If that object is not an
            // InputField, nothing is typed and false is returned, though a frame still passes.
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            InputField field = selected != null ? selected.GetComponent<InputField>() : null;
            if (field != null)
            {
                field.TypeText(text);
            }
            Engine.Step();
            return field != null;
        }

        // Sets a slider's value or picks a dropdown's option by its text, as dragging the handle or choosing from the open list would.
        public static bool Set(string name, string value)
        {
            GameObject target = Find(name);
            Slider slider = target != null ? target.GetComponent<Slider>() : null;
            Dropdown dropdown = target != null ? target.GetComponent<Dropdown>() : null;
            int option = dropdown != null ? dropdown.options.FindIndex(o => o.text == value) : -1;
            bool taken = false;
            if (slider != null && slider.IsInteractable() && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            {
                slider.value = number;
                taken = true;
            }
            else if (option >= 0 && dropdown.IsInteractable())
            {
                dropdown.value = option;
                taken = true;
            }
            Engine.Step();
            return taken;
        }

        // A click on link LINK (0 = the first) of the named text: the pointer is over that link while the mouse button goes down.
        public static bool ClickLink(string name, int link)
        {
            GameObject target = Find(name);
            TMP_Text text = target != null ? target.GetComponent<TMP_Text>() : null;
            if (text == null)
            {
                return false;
            }
            text.PointerLinkIndex = link;
            Input.PressKey(KeyCode.Mouse0);
            Click(name);
            Input.ReleaseKey(KeyCode.Mouse0);
            Engine.Step();
            text.PointerLinkIndex = -1;
            return true;
        }

        /// <summary>
        /// Returns false when nothing has that name, there is no EventSystem, or no handler takes
        /// the pointer-enter event. The frame is stepped in every case.
        /// </summary>
        public static bool Hover(string name)
        {
            GameObject target = Find(name);
            bool taken = target != null && EventSystem.current != null && EventSystem.current.SendPointerEnter(target);
            Engine.Step();
            return taken;
        }

        // The named object; "NAME#2" is the second active object of that name; failing a name, the object of a visible text that reads NAME.
        public static GameObject Find(string name)
        {
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int index))
            {
                return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name.Substring(0, hash)).Select(t => t.gameObject).ElementAtOrDefault(index - 1);
            }
            return GameObject.Find(name)
                ?? UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.text == name).Select(t => t.gameObject).FirstOrDefault()
                ?? UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text == name).Select(t => t.gameObject).FirstOrDefault();
        }

        /// <summary>
        /// Press and release fall in separate frames, so both the key-down and the key-up are seen.
        /// </summary>
        public static void Key(KeyCode key)
        {
            Input.PressKey(key);
            Engine.Step();
            Input.ReleaseKey(key);
            Engine.Step();
        }

        // Opens the outcome canvas of the named hotspot's first verb in the node editor, which then draws it each frame; no name closes it.
        public static bool Edit(string name)
        {
            Engine.FrameUpdate -= DrawEditedCanvas;
            GameObject target = name.Length > 0 ? Find(name) : null;
            AdventureCore.Interactable interactable = target != null ? target.GetComponent<AdventureCore.Interactable>() : null;
            _editedCanvas = interactable != null ? interactable.Verbs.Select(verb => verb.Outcome.Sequence).FirstOrDefault(canvas => canvas != null) : null;
            if (_editedCanvas != null)
            {
                // DrawEditedCanvas and the menu command both read editorStates[0], so a canvas
                // without states is given one here.
                if (_editedCanvas.editorStates.Length == 0)
                {
                    _editedCanvas.editorStates = new[] { new NodeEditorState() };
                }
                Engine.FrameUpdate += DrawEditedCanvas;
            }
            Engine.Step();
            return _editedCanvas != null;
        }

        private static void DrawEditedCanvas()
        {
            NodeEditor.DrawCanvas(_editedCanvas, _editedCanvas.editorStates[0]);
        }

        // The edited canvas: each node with its inputs, outputs and actions, each with the index of its X button (press X N), then the open menu or box.
        private static void DescribeEditedCanvas(StringBuilder screen)
        {
            screen.AppendLine("node editor: " + _editedCanvas.name);
            int deleteButton = 0;
            string Buttons(IEnumerable<string> labels)
            {
                string[] listed = labels.Select(label => label + " (X " + deleteButton++ + ")").ToArray();
                return listed.Length > 0 ? string.Join(", ", listed) : "none";
            }
            foreach (OutcomeBase node in _editedCanvas.nodes)
            {
                // Inputs are listed with their source node's name when connected, and by type id
                // otherwise. Actions that evaluate to false are skipped.
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "node {0} at ({1:0.##}, {2:0.##}): inputs {3}; outputs {4}; actions {5}", node.name, node.rect.x, node.rect.y,
                    Buttons(node.Inputs.Select(input => input.connection != null ? input.name + " from " + input.connection.body.name : input.typeID)),
                    Buttons(node.Outputs.Select(output => output.name)), Buttons(node.ActionsList.Where(action => action).Select(action => action.ActionName))));
            }
            if (GenericMenu.Shown != null)
            {
                screen.AppendLine("menu: " + string.Join(", ", GenericMenu.Shown.Items));
            }
            if (ConfirmationBox.Shown != null)
            {
                screen.AppendLine("box " + ConfirmationBox.Shown.Title + ": " + ConfirmationBox.Shown.Message);
            }
        }

        /// <summary>
        /// Builds a text dump of the screen, one line per item: loaded scenes, cursor, non-blank
        /// texts, controls, previews, display, characters, animators, sprites, images,
        /// conversation, playing VFX, cameras, and then the edited canvas if one is open.
        /// </summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            screen.AppendLine("scenes: " + string.Join(", ", SceneManager.LoadedSceneNames));
            AdventureCore.Cursor cursor = UnityEngine.Object.FindObjectOfType<AdventureCore.Cursor>();
            if (cursor != null)
            {
                screen.AppendLine("cursor: " + cursor.CursorState + ", " + cursor.race + (cursor.ItemSelected ? ", item selected" : "") + (cursor.visible ? "" : ", hidden"));
            }
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            {
                if (!string.IsNullOrWhiteSpace(text.text))
                {
                    screen.AppendLine(text.name + ": " + text.text);
                }
            }
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                if (!string.IsNullOrWhiteSpace(text.text))
                {
                    screen.AppendLine(text.name + ": " + text.text);
                }
            }
            foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
            {
                screen.AppendLine(slider.name + " slider: " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + (slider.IsInteractable() ? "" : ", locked"));
            }
            foreach (Toggle toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
            {
                screen.AppendLine(toggle.name + (toggle.isOn ? " toggle: on" : " toggle: off"));
            }
            // Only locked buttons are listed. Interactable buttons are left out.
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => !b.IsInteractable()))
            {
                screen.AppendLine(button.name + " button: locked");
            }
            foreach (AdventureCore.SaveGameDialogEntry entry in UnityEngine.Object.FindObjectsOfType<AdventureCore.SaveGameDialogEntry>())
            {
                screen.AppendLine(entry.name + " preview: " + (entry.PreviewImg != null ? entry.PreviewImg.name : "none"));
            }
            Camera main = Camera.main;
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "display {0}x{1}{2}, vsync {3}{4}", UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen ? " fullscreen" : " windowed",
                QualitySettings.vSyncCount, main != null ? string.Format(CultureInfo.InvariantCulture, ", main camera rect ({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", main.rect.x, main.rect.y, main.rect.width, main.rect.height) : ""));
            foreach (AdventureCore.Character character in UnityEngine.Object.FindObjectsOfType<AdventureCore.Character>())
            {
                screen.AppendLine(Scenes.Describe(character));
            }
            Scene active = SceneManager.GetActiveScene();
            // Only animators in the active scene that have a controller are listed. Int and float
            // parameters show their numbers, and any other parameter type is read as a bool and
            // shown as on or off.
            foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.gameObject.scene == active && a.runtimeAnimatorController != null))
            {
                screen.AppendLine("animator " + animator.name + ": " + animator.runtimeAnimatorController.name + " " + Scenes.StateName(animator) + (animator.speed != 1f ? " speed " + Number(animator.speed) : "")
                    + string.Concat(animator.parameters.Select(p => " | " + p.name + " " + (p.type == AnimatorControllerParameterType.Int ? animator.GetInteger(p.name).ToString(CultureInfo.InvariantCulture)
                    : p.type == AnimatorControllerParameterType.Float ? Number(animator.GetFloat(p.name)) : animator.GetBool(p.name) ? "on" : "off"))));
            }
            foreach (SpriteRenderer sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.gameObject.scene == active))
            {
                screen.AppendLine("sprite " + sprite.name + " (" + Number(sprite.transform.position.x) + ", " + Number(sprite.transform.position.y) + "): " + (sprite.sprite != null ? sprite.sprite.name : "-")
                    + " order " + sprite.sortingOrder + (sprite.flipX ? " flipX" : "") + (sprite.flipY ? " flipY" : "") + " colour " + Colour(sprite.color)
                    + (sprite.material.mainTextureOffset != Vector2.zero ? " offset " + Number(sprite.material.mainTextureOffset.x) + ", " + Number(sprite.material.mainTextureOffset.y) : "") + (sprite.enabled ? "" : ", off"));
            }
            // Images are kept if they are in the active scene, or in any loaded scene when they
            // have a sprite.
            foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.gameObject.scene == active || i.sprite != null))
            {
                screen.AppendLine("image " + image.name + ": " + (image.sprite != null ? image.sprite.name : "-") + " colour " + Colour(image.color));
            }
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.scene == active))
            {
                screen.AppendLine("text " + text.name + ": colour " + Colour(text.color) + " size " + Number(text.rectTransform.rect.width) + "x" + Number(text.rectTransform.rect.height));
            }
            AdventureCore.ConversationUi conversation = AdventureCore.GameManager.instance.Hud.GetActiveConversationUI();
            if (conversation != null)
            {
                screen.AppendLine("conversation window height " + Number(((RectTransform)conversation.DialogParent.transform).sizeDelta.y) + ", offset " + Number(conversation.ConversationAnimator.GetComponent<ConversationUIAnimHelper>().HeightOffset));
            }
            // Lists the animators under a ScreenVFXManager whose base layer is currently in its
            // "Play" state.
            foreach (Animator vfx in UnityEngine.Object.FindObjectsOfType<ScreenVFXManager>().SelectMany(m => m.GetComponentsInChildren<Animator>()).Where(a => a.GetCurrentAnimatorStateInfo(0).IsName("Play")))
            {
                screen.AppendLine("screen vfx: " + vfx.name);
            }
            foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>())
            {
                Blur blur = camera.GetComponent<Blur>();
                PostProcess.BlinkEffect blink = camera.GetComponent<PostProcess.BlinkEffect>();
                // Blur and blink are shown only when their amount is above zero.
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera {0}: ({1:0.##}, {2:0.##}) size {3:0.##}{4}{5}", camera.name, camera.transform.position.x, camera.transform.position.y, camera.orthographicSize,
                    blur != null && blur.BlurAmount > 0f ? string.Format(CultureInfo.InvariantCulture, " blur {0:0.##}", blur.BlurAmount) : "", blink != null && blink.Closed > 0f ? string.Format(CultureInfo.InvariantCulture, " blink {0:0.##}", blink.Closed) : ""));
            }
            if (_editedCanvas != null)
            {
                DescribeEditedCanvas(screen);
            }
            return screen.ToString();
        }

        /// <summary>
        /// Formats with at most two decimals in the invariant culture: 2f gives "2" and 0.5f gives
        /// "0.5".
        /// </summary>
        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string Colour(Color colour)
        {
            return "(" + Number(colour.r) + ", " + Number(colour.g) + ", " + Number(colour.b) + ", " + Number(colour.a) + ")";
        }

        private const string Usage = "commands: click NAME, hover NAME, key KEYCODE, wait SECONDS, screen, type TEXT, set NAME VALUE, edit NAME, menu X Y, press LABEL, pick ITEM, confirm, cancel, quit";

        // Runs one command line; false once the player quits. A malformed one (a missing or unreadable number) prints the usage line.
        public static bool Command(string line, TextWriter output)
        {
            try
            {
                return Execute(line, output);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
            {
                output.WriteLine(Usage);
                return true;
            }
        }

        private static bool Execute(string line, TextWriter output)
        {
            // Only the first space separates the command, so "set Music Volume 0.5" yields "set"
            // and "Music Volume 0.5".
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            // Editor-only commands are refused here because their cases read _editedCanvas without
            // checking it.
            if (_editedCanvas == null && new[] { "menu", "press", "pick", "confirm", "cancel" }.Contains(parts[0]))
            {
                output.WriteLine("the node editor is not open: edit NAME first");
                return true;
            }
            switch (parts[0])
            {
                case "":
                    break;
                case "click":
                    // Accepted forms are "click NAME", "click NAME@X Y" (or "X,Y"), and "click
                    // NAME@link N". Substring(5) skips the "link " prefix.
                    string[] at = argument.Split('@');
                    if (at.Length == 2 && at[1].Trim().StartsWith("link ", StringComparison.Ordinal))
                    {
                        if (!ClickLink(at[0].Trim(), int.Parse(at[1].Trim().Substring(5), CultureInfo.InvariantCulture)))
                        {
                            output.WriteLine("no text to click: " + at[0].Trim());
                        }
                        break;
                    }
                    float[] xy = at.Length == 2 ? at[1].Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray() : null;
                    if (!(xy != null ? Click(at[0].Trim(), new Vector2(xy[0], xy[1])) : Click(argument)))
                    {
                        output.WriteLine("nothing to click: " + argument);
                    }
                    break;
                case "hover":
                    if (!Hover(argument))
                    {
                        output.WriteLine("nothing to hover: " + argument);
                    }
                    break;
                case "key":
                    if (Enum.TryParse(argument, true, out KeyCode key))
                    {
                        Key(key);
                    }
                    else
                    {
                        output.WriteLine("unknown key: " + argument);
                    }
                    break;
                case "wait":
                    Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "screen":
                    output.Write(Screen());
                    break;
                case "set":
                    // The value is everything after the last space, so names may contain spaces. A
                    // space-free argument fails with space == -1.
                    int space = argument.LastIndexOf(' ');
                    if (space < 0 || !Set(argument.Substring(0, space), argument.Substring(space + 1)))
                    {
                        output.WriteLine("nothing to set: " + argument);
                    }
                    break;
                case "type":
                    if (!Type(argument))
                    {
                        output.WriteLine("nothing to type into: click an input field first");
                    }
                    break;
                case "edit":
                    // "edit" with no name closes the editor without printing anything.
                    if (!Edit(argument) && argument.Length > 0)
                    {
                        output.WriteLine("no outcome sequence to edit: " + argument);
                    }
                    break;
                case "menu":
                    string[] point = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    NodeEditor.ShowCanvasMenu(_editedCanvas, _editedCanvas.editorStates[0], new Vector2(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture)));
                    Engine.Step();
                    break;
                case "press":
                    int lastSpace = argument.LastIndexOf(' ');
                    int nth = 0;
                    // A trailing integer selects among buttons with the same label: "press Delete
                    // 2" passes "Delete" and 2. Otherwise the whole argument is the label and nth
                    // stays 0.
                    bool counted = lastSpace > 0 && int.TryParse(argument.Substring(lastSpace + 1), out nth);
                    GUILayout.Click(counted ? argument.Substring(0, lastSpace) : argument, nth);
                    Engine.Step();
                    // A press that met no such button in that draw lapses with it.
                    GUILayout.Click(null);
                    break;
                case "pick":
                    if (GenericMenu.Shown != null && GenericMenu.Shown.Items.Contains(argument))
                    {
                        GenericMenu.Shown.Pick(argument);
                    }
                    else
                    {
                        output.WriteLine("no menu item: " + argument);
                    }
                    Engine.Step();
                    break;
                case "confirm":
                case "cancel":
                    if (ConfirmationBox.Shown == null)
                    {
                        output.WriteLine("no confirmation box to answer");
                    }
                    else if (parts[0] == "confirm")
                    {
                        ConfirmationBox.Shown.Confirm();
                    }
                    else
                    {
                        ConfirmationBox.Shown.Cancel();
                    }
                    Engine.Step();
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine(Usage);
                    break;
            }
            // Any command can end the loop, not only "quit", if the game asked the application to
            // quit during its frames.
            return !Application.IsQuitRequested;
        }
    }
}
