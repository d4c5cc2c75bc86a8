/*
 * Exposes a method that invokes a UnityEvent assigned in the inspector.
 */
using UnityEngine;

public class UnityEventTrigger : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.Events.UnityEvent trigger;
    public void DoEvent()
    {
        trigger.Invoke();
    }
}
