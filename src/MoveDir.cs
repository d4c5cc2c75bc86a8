namespace AdventureCore
{
    // Cast to the animator int "MoveDirection": 0 is None
    public enum MoveDir
    {
        None,
        /// <summary>
        /// Values follow declaration order, North 1 and South 2, so reordering changes the animator
        /// ints.
        /// </summary>
        North,
        South
    }
}
