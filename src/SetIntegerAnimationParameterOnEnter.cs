/*
 * On state entry, writes newValue to an integer parameter on the state's own animator, or on a
 * tagged object whose name starts with objName.
 */
using UnityEngine;

public class SetIntegerAnimationParameterOnEnter : StateMachineBehaviour {
    public string objTag;
    public string objName;
    public string parameter;
    public int newValue;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (objTag.Length > 0)
        {
            GameObject[] objInScene = GameObject.FindGameObjectsWithTag(objTag);
            foreach (GameObject curObj in objInScene)
            {
                // Each match overwrites the previous one, so the last tagged object in the array
                // wins. An empty objName matches every tagged object, and no match keeps the
                // state's own animator.
                if (curObj.name.StartsWith(objName))
                {
                    animator = curObj.GetComponent<Animator>();
                }
            }
        }
        animator.SetInteger(parameter, newValue);
    }
}
