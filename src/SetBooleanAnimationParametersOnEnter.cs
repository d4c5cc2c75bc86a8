/*
 * On state entry, applies each parameter and value pair as a bool on the state's own animator, or
 * on the animator of a tagged object whose name starts with objName. Pairs are applied in array
 * order, so a later pair wins when a parameter name repeats.
 */
using UnityEngine;

public class SetBooleanAnimationParametersOnEnter : StateMachineBehaviour {
    public string objTag;
    public string objName;

    [System.Serializable]
    public struct ParamValPair
    {
        public string parameter;
        public bool value;
    }

    /// <summary>
    /// An empty array leaves every parameter unchanged.
    /// </summary>
    public ParamValPair[] values;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (objTag.Length > 0 && objTag != string.Empty && objTag != null)
        {
            GameObject[] objInScene = GameObject.FindGameObjectsWithTag(objTag);
            foreach (GameObject curObj in objInScene)
            {
                // Each match reassigns animator, so the last matching object in the returned array
                // is used. An empty objName matches every tagged object.
                if (curObj.name.StartsWith(objName))
                {
                    animator = curObj.GetComponent<Animator>();
                }
            }
        }

        // This sets the values specified in it's corresponding struct.
        foreach (ParamValPair pair in values)
        {
            SetValue(animator, pair.parameter, pair.value);
        }
    }

    private void SetValue(Animator animator, string parameter, bool value)
    {
        animator.SetBool(parameter, value);
    }

}
