/*
 * When its state is entered, flips a bool parameter on an animator. By default that is the state's
 * own animator, or it is one found by tag and name prefix.
 */
using UnityEngine;

public class AlternateBoolenParameter : StateMachineBehaviour {
    public string objTag;
    public string objName;
    public string parameter;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (objTag.Length > 0 && objTag != string.Empty && objTag != null)
        {
            GameObject[] objInScene = GameObject.FindGameObjectsWithTag(objTag);
            foreach (GameObject curObj in objInScene)
            {
                // An empty objName matches every tagged object, because StartsWith with an empty
                // string is true. Each match reassigns animator, so the last matching object in
                // the array wins, and no match keeps the state's own animator.
                if (curObj.name.StartsWith(objName))
                {
                    animator = curObj.GetComponent<Animator>();
                }
            }
        }

        bool curValue = animator.GetBool(parameter);
        animator.SetBool(parameter, !curValue);
	}

}
