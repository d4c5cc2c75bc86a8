/*
 * Fade choices: none, fade in, fade out, or WakeUp.
 */
namespace AdventureCore
{
    public enum FadeType
    {
        None,
        FadeIn,
        FadeOut,
        WakeUp
    }
}
