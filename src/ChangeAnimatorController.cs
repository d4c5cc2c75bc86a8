/*
 * On entering the state, finds a scene object by name and replaces its Animator's controller.
 */
using UnityEngine;

public class ChangeAnimatorController : StateMachineBehaviour
{
    public string objectName;
    public RuntimeAnimatorController controller;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        GameObject target = GameObject.Find(objectName);
        // The parameter is reused to hold the target's Animator. A missing object or Animator
        // leaves everything unchanged.
        animator = target != null ? target.GetComponent<Animator>() : null;
        if (animator != null)
        {
            animator.runtimeAnimatorController = controller;
        }
    }
}
