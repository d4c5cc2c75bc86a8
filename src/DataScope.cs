/*
 * Whether data is scoped to the whole world or one hero.
 */
namespace AdventureCore
{
    public enum DataScope
    {
        World,
        Hero
    }
}
