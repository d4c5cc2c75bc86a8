/*
 * The four comparison operators: equals, not equals, less, greater.
 */
namespace AdventureCore
{
    public enum ComparisonOp
    {
        Equals,
        DoesNotEqual,
        LessThan,
        GreaterThan
    }
}
