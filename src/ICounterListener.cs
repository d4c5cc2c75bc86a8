/*
 * Listener contract: receives a counter and its new integer value.
 */
namespace AdventureCore
{
    public interface ICounterListener
    {
        void CounterChanged(CounterData counter, int newValue);
    }
}
