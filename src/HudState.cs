namespace AdventureCore
{
    /// <summary>
    /// SceneVerbMenu is an alias with the same underlying value as VerbMenu, so the two always
    /// compare equal.
    /// </summary>
    public enum HudState
    {
        Start,
        Explore,
        Target,
        InventoryTarget,
        Verb,
        VerbMenu,
        Message,
        Inventory,
        Ability,
        MiniGame,
        Dialog,
        Conversation,
        Loading,
        Debug,
        PopupZoom,

        // The radial verb menu opened on a scene interactable (SceneManager.SelectThing)
        SceneVerbMenu = VerbMenu
    }
}
