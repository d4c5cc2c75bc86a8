// Stand-in for Unity's UnityEngine.Cursor and CursorMode (the engine is not available here): no hardware cursor is drawn.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
