// Base of the tests that play through the host: a data folder of their own, and the default new game as a player starts it.
using System;
using System.IO;
using AdventureHost;

namespace AdventureCore.Tests
{
    public abstract class HostTest : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance keeps each test's saved data apart from every other
        /// test's.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "adventure-" + Guid.NewGuid().ToString("N"));
        protected readonly string DataPath;

        protected HostTest()
        {
            DataPath = Directory.CreateDirectory(Path.Combine(_root, "AdventureCore")).FullName;
            // The variable is process-wide and is set before Host.Start, so the game reads and
            // writes under this test's folder.
            Environment.SetEnvironmentVariable("ADVENTURE_DATA_PATH", DataPath);
        }

        public void Dispose()
        {
            // The recursive delete removes the root and everything the game wrote beneath it.
            Directory.Delete(_root, true);
        }

        // Start, New Game, decline the Episode 1 import: the leader's first scene is loaded and active.
        protected static void NewGame()
        {
            Host.Start();
            Host.Click("New Game");
            Host.Wait(0.5f);
            Host.Click("Decline");
            Host.Wait(3f);
        }

        // The text of the HUD's message box while it shows, else null.
        protected static string MessageText
        {
            // The Message object is looked up only while the HUD reports a message, so asking
            // between messages gives null.
            get { return GameManager.instance.Hud.IsShowingMessage ? UnityEngine.GameObject.Find("Message").GetComponent<TMPro.TMP_Text>().text : null; }
        }
    }
}
