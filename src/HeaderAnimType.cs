namespace AdventureCore
{
    // The name is the header animator's exit trigger (UIHeader)
    public enum HeaderAnimType
    {
        /// <summary>
        /// Renaming this member breaks its match with the animator trigger.
        /// </summary>
        Large_ExitRight
    }
}
