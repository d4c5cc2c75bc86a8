using UnityEngine;

/// <summary>
/// Resets one trigger, or every trigger, on a tagged object's animator or on this state's own.
/// </summary>
public class ResetTriggerParameterOnEnter : StateMachineBehaviour {
    public string objTag;
    public string objName;
    public string parameter;
    public bool resetAllTriggers = false;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        // if we haev a tag name, try to find the animation controller by tag and make this the animator
        if (objTag.Length > 0)
        {
            GameObject[] objInScene = GameObject.FindGameObjectsWithTag(objTag);
            foreach (GameObject curObj in objInScene)
            {
                // Every tagged object whose name starts with objName is checked, so the last match
                // wins.
                if (curObj.name.StartsWith(objName))
                {
                    animator = curObj.GetComponent<Animator>();
                }
            }
        }
        // find and reset all animation trigger
        if (resetAllTriggers == true)
        {
            // Only Trigger parameters are reset; bools, ints and floats keep their values.
            foreach (var parameterVal in animator.parameters)
            {
                if (parameterVal.type == AnimatorControllerParameterType.Trigger)
                {
                    animator.ResetTrigger(parameterVal.name);
                }
            }
        }
        // just reset ONE trigger
        else
        {
            // With no tag, or no match, this is this state's own animator.
            animator.ResetTrigger(parameter);
        }
	}
}
