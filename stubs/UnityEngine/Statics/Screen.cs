// Stand-in for Unity's UnityEngine.Screen and Resolution (the engine is not available here): a 1920x1080 display.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;

        public Resolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Screen
    {
        private static readonly Resolution Desktop = new Resolution(1920, 1080);

        // Ascending, as Unity lists them.
        private static readonly Resolution[] Supported =
        {
            new Resolution(800, 600),
            new Resolution(1024, 768),
            new Resolution(1152, 864),
            new Resolution(1280, 720),
            new Resolution(1280, 800),
            new Resolution(1280, 1024),
            new Resolution(1366, 768),
            new Resolution(1440, 900),
            new Resolution(1600, 900),
            new Resolution(1680, 1050),
            new Resolution(1920, 1080)
        };

        public static int width { get; private set; } = Desktop.width;

        public static int height { get; private set; } = Desktop.height;

        public static bool fullScreen { get; private set; } = true;

        public static Resolution[] resolutions
        {
            get { return (Resolution[])Supported.Clone(); }
        }

        /// <summary>
        /// Applies the new size at once here; Unity applies a resolution change only when the
        /// current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
