/*
 * Invokes OnPlayEvent once, on the first frame the MoviePlayer on this object or a parent is
 * playing.
 */
using UnityEngine;
using UnityEngine.Events;
using AdventureCore;

public class OnMoviePlay : MonoBehaviour
{
    private MoviePlayer player;
    private bool activated = false;
    [SerializeField]
    private UnityEvent OnPlayEvent;

    private void Awake()
    {
        player = GetComponent<MoviePlayer>();
        if (!player)
        {
            player = GetComponentInParent<MoviePlayer>();
        }
    }

    private void Update()
    {
        if(!activated)
        {
            if(player.IsPlaying)
            {
                OnPlayEvent.Invoke();
                // The flag stops the event from firing again for the rest of this component's
                // lifetime.
                activated = true;
            }
        }
    }
}
