/*
 * Cursor kinds; the only value defined is HotSpot.
 */
namespace AdventureCore
{
    public enum CursorType
    {
        HotSpot
    }
}
