/*
 * On state exit, sets a bool parameter to value on the state's own animator, or on a tagged object
 * whose name starts with objName.
 */
using UnityEngine;

public class SetBooleanAnimationParameterOnExit : StateMachineBehaviour {
    public string objTag;
    public string objName;
    public string parameter;
    public bool value = false;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (objTag.Length > 0 && objTag != string.Empty && objTag != null)
        {
            GameObject[] objInScene = GameObject.FindGameObjectsWithTag(objTag);
            foreach (GameObject curObj in objInScene)
            {
                // Each match overwrites the previous one, so the last tagged object in the array
                // wins. An empty objName matches all tagged objects, and no match keeps the
                // state's own animator.
                if (curObj.name.StartsWith(objName))
                {
                    animator = curObj.GetComponent<Animator>();
                }
            }
        }

        animator.SetBool(parameter, value);
	}

}
