// The host: what the Unity player does. It registers the scenes, runs frames and passes the player's input on.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AdventureHost
{
    public static class Host
    {
        public static void Start(string firstScene = Scenes.GlobalModule)
        {
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(firstScene, LoadSceneMode.Single);
            Wait(0.1f);
        }

        public static void Wait(float seconds)
        {
            Engine.Run(seconds);
        }

        public static bool Click(string name, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            GameObject target = GameObject.Find(name);
            bool taken = target != null && EventSystem.current != null && EventSystem.current.SendPointerClick(target, button);
            Engine.Step();
            return taken;
        }

        public static bool Hover(string name)
        {
            GameObject target = GameObject.Find(name);
            bool taken = target != null && EventSystem.current != null && EventSystem.current.SendPointerEnter(target);
            Engine.Step();
            return taken;
        }

        public static void Key(KeyCode key)
        {
            Input.PressKey(key);
            Engine.Step();
            Input.ReleaseKey(key);
            Engine.Step();
        }

        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            screen.AppendLine("scenes: " + string.Join(", ", SceneManager.LoadedSceneNames));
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
            return screen.ToString();
        }

        // Runs one command line; false once the player quits.
        public static bool Command(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "":
                    break;
                case "click":
                    if (!Click(argument))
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
                case "quit":
                    return false;
                default:
                    output.WriteLine("commands: click NAME, hover NAME, key KEYCODE, wait SECONDS, screen, quit");
                    break;
            }
            return !Application.IsQuitRequested;
        }
    }
}
