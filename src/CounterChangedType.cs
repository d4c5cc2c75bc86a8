using System;

namespace AdventureCore
{
    // CounterManager sends a mix of the five change bits (always with Changed).
    // Equals/Value/AtValue is one bit that is never sent: an outcome of that type fires
    // through the value test of GameManager (AfterValueIsMet + AtValue) and SceneManager
    // (Any + Value), which pass for every change the manager sends.
    [Flags]
    public enum CounterChangedType
    {
        Changed = 1 << 0,
        Incremented = 1 << 1,
        Decremented = 1 << 2,
        EqualsMin = 1 << 3,
        EqualsMax = 1 << 4,
        Equals = 1 << 5,
        Value = Equals,
        AtValue = Equals,
        /// <summary>
        /// Any joins exactly the five bits CounterManager can send, leaving Equals out.
        /// </summary>
        Any = Changed | Incremented | Decremented | EqualsMin | EqualsMax,
        /// <summary>
        /// Every notification carries Changed, so this alias matches any sent change.
        /// </summary>
        AfterValueIsMet = Changed
    }
}
