using UnityEngine;

public class ChangeAnimatorController : StateMachineBehaviour
{
    public string objectName;
    public RuntimeAnimatorController controller;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        animator = GameObject.Find(objectName).GetComponent<Animator>();
        if (animator != null)
        {
            animator.runtimeAnimatorController = controller;
        }
    }
}
