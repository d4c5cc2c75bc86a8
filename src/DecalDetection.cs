/*
 * Counts, through trigger enter and exit events, how many colliders tagged Decal overlap this
 * object, and exposes whether any do.
 */
using AdventureCore;
using UnityEngine;
using AdvancedInspector;


public class DecalDetection : MonoBehaviour
{
    [Inspect]
    public bool AnyDectected { get; private set; }

    [Inspect]
    private int numberOnDecalsDetected = 0;

    private void OnTriggerEnter(Collider decalCol)
    {
        if (decalCol.transform.CompareTag("Decal"))
        {
            AnyDectected = true;
            ++numberOnDecalsDetected;
        }
    }

    private void OnTriggerExit(Collider decalCol)
    {
        if (decalCol.transform.CompareTag("Decal"))
        {
            --numberOnDecalsDetected;
            // The flag clears only when the count reaches zero. With two decals overlapping,
            // leaving one of them keeps the flag true.
            if(numberOnDecalsDetected<=0)
                AnyDectected = false;
        }
    }
}
