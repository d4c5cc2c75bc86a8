/*
 * On state entry, makes overrideController the runtime controller of either the state's own
 * animator or the first tagged object whose name starts with objectNameStartsWith.
 */
using UnityEngine;

public class SwapAnimControllerOnStateEnter : StateMachineBehaviour {

    public string objectTag;
    public string objectNameStartsWith;
    public AnimatorOverrideController overrideController;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        if (objectTag != null && objectTag != string.Empty && objectTag.Length > 0) {
            GameObject[] objInScene = GameObject.FindGameObjectsWithTag(objectTag);
            foreach (GameObject curObj in objInScene)
            {
                if (curObj.name.StartsWith(objectNameStartsWith))
                {
                    animator = curObj.GetComponent<Animator>();
                    // Unlike the other tag lookups in these behaviours, this one stops at the
                    // first match.
                    break;
                }
            }
        }
        
        // A matched object without an Animator yields null here, so nothing is swapped.
        if(animator != null) 
            animator.runtimeAnimatorController = overrideController;
    }
}
