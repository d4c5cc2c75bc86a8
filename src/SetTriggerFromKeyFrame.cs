/*
 * On each frame that trigger is true, finds the named object's Animator and fires triggerName if
 * that parameter exists. trigger is never cleared here, so the animator trigger is set again every
 * frame while it stays true.
 */
using System.Linq;
using UnityEngine;

public class SetTriggerFromKeyFrame : MonoBehaviour
{
    [SerializeField] string objectName;
    [SerializeField] string triggerName;
    [HideInInspector] public bool trigger;

    void Update()
    {
        if (!trigger)
            return;

        GameObject go = GameObject.Find(objectName);
        if (go == null)
            return;

        Animator animator = go.GetComponent<Animator>();
        if (animator == null)
            return;

        // Checking the parameter list first means an unknown trigger name returns quietly.
        var triggerParameter = animator.parameters.Where(p => p.name == triggerName).FirstOrDefault();
        if (triggerParameter == null)
            return;

        animator.SetTrigger(triggerName);
    }
}
