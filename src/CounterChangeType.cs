/*
 * The four counter change kinds: increment, decrement, equals, reset.
 */
namespace AdventureCore
{
    public enum CounterChangeType
    {
        Increment,
        Decrement,
        Equals,
        Reset
    }
}
