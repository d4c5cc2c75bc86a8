/*
 * When its animator state is exited, deactivates either each named object or, if
 * justDeactivateEverything is set, every direct child of the animator's object.
 */
using UnityEngine;
using AdventureCore;

public class DeactivateOnExit : StateMachineBehaviour {
    // if true, just shuts off all children
    public bool justDeactivateEverything = false;
    public string[] objsToDeactivate;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!justDeactivateEverything)
        {
            foreach (string objname in objsToDeactivate)
            {
                if (objname.Length > 0)
                {
                    // Find only sees active objects, so names that are already inactive are
                    // skipped.
                    GameObject go = GameObject.Find(objname);
                    if (go)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // Iterating a Transform visits only its direct children; deeper descendants are hidden
            // only because their parent becomes inactive.
            foreach(Transform child in animator.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

}
