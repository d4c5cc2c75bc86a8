namespace AdventureCore
{
    // Cast to and from the animator int "Facing": 0 (unset) is None
    public enum Facing
    {
        None,
        /// <summary>
        /// As animator ints, Left is 1 and Right is 2.
        /// </summary>
        Left,
        Right
    }
}
