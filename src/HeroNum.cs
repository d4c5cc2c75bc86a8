namespace AdventureCore
{
    // The heroes are the hero indices 0..n-1 (portrait slots, hint sets, save import order);
    // None follows them, so it also indexes InteractionMessageData's per-hero messages
    public enum HeroNum
    {
        Joey,
        Jude,
        Xefros,
        /// <summary>
        /// None must stay last so the heroes keep the values 0..n-1.
        /// </summary>
        None
    }
}
