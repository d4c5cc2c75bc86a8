/*
 * Raises a float Animator parameter by a given amount, capped at MaxSpeed.
 */
using UnityEngine;

public class AnimChangePlaybackSpeed : MonoBehaviour
{
    public Animator AnimatorToChange;
    public string AnimatorParamName;
    public float MaxSpeed = 3;

    public void ChangePlaybackSpeed(float speedMultiplier)
    {
        var curVal = AnimatorToChange.GetFloat(AnimatorParamName);
        // Once the value reaches MaxSpeed, calls change nothing. For example, 2.5 plus 1 with
        // MaxSpeed 3 gives 3.
        if (curVal < MaxSpeed)
        {
            curVal += speedMultiplier;
            curVal = Mathf.Min(curVal, MaxSpeed);
            AnimatorToChange.SetFloat(AnimatorParamName, curVal);
        }            
    }
}
