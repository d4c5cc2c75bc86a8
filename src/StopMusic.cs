/*
 * On state entry, tells the game's music manager to stop music, passing false.
 */
using UnityEngine;
using AdventureCore;

public class StopMusic : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameManager.instance.MusicManager.StopMusic(false);
    }
}
