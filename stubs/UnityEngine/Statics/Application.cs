// Stand-in for Unity's UnityEngine.Application and RuntimePlatform (the engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    public static class Application
    {
        // Root folder from ADVENTURE_DATA_PATH, so tests and runs can each use a folder of their own.
        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ADVENTURE_DATA_PATH");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".adventurecore");
                }
                return root;
            }
        }

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Root).FullName; }
        }

        public static string dataPath
        {
            get { return Path.Combine(Root, "Data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(Root, "StreamingAssets"); }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        // Set by Quit(); the host reads it to stop its frame loop.
        public static bool IsQuitRequested { get; private set; }

        public static void Quit()
        {
            IsQuitRequested = true;
        }
    }
}
