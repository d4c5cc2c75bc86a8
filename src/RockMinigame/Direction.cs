/*
 * The four arrow directions that RockArrow shows and reports to the minigame controller.
 */
namespace RockMinigame
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
