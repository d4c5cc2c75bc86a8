/*
 * On state entry, plays the assigned clip as a world sound through the game manager, and skips
 * this when no clip is set.
 */
using UnityEngine;
using AdventureCore;

public class PlaySoundOnStateEnter : StateMachineBehaviour
{
    public AudioClip clip;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(clip)
            GameManager.instance.PlayWorldSound(clip);
    }
}
