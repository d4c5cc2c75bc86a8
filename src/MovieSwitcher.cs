/*
 * Counter listener that plays the MoviePlayer whose index equals the counter's new value, passing
 * it the counter.
 */
using UnityEngine;
using AdventureCore;

public class MovieSwitcher : AbstractCounterListener, ICounterListener
{
    [Tooltip("Movies to play for each counter value")]
    [SerializeField]
    private MoviePlayer[] _movies;

    public override void CounterChanged(CounterData counter, int newValue)
    {
        PlayMovie(newValue);
    }

    private void PlayMovie(int movieIdx)
    {
        // Negative or too-large values are ignored, as are unassigned slots.
        if ((movieIdx < 0) || (movieIdx >= _movies.Length))
        {
            return;
        }

        if(!_movies[movieIdx])
        {
            return;
        }

        _movies[movieIdx].Play(Counter);
    }
}
