/*
 * Callback signature for a HUD change, passing an integer HUD index.
 */
namespace AdventureCore
{
    public delegate void OnHUDChanged(int hudIndex);
}
