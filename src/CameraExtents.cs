using UnityEngine;

/// <summary>
/// Holds references to two objects marking the upper-right and lower-left extents.
/// </summary>
[System.Serializable]
public class CameraExtents : MonoBehaviour
{
    public GameObject UpperRightExtent;
    public GameObject LowerLeftExtent;
}
