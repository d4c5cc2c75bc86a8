/*
 * On state entry, shakes the follow camera with the configured magnitude, length and delay, and
 * does nothing when no camera instance exists.
 */
using UnityEngine;
using AdventureCore;

public class ScreenShakeOnEnter : StateMachineBehaviour
{
    public float ShakeMagnitude = 0.25f;
    public float ShakeLength = 1.0f;
    public float ShakeDelay;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (FollowCamera.Instance != null)
        {
            FollowCamera.Instance.ScreenShake(ShakeMagnitude, ShakeLength, ShakeDelay);
        }
    }
}
