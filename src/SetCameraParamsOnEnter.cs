/*
 * On state entry, finds the named camera object, sets its orthographic size and moves it to yValue
 * on the Y axis while keeping X and Z. If the object or its Camera component is missing, an error
 * is logged instead.
 */
using UnityEngine;

public class SetCameraParamsOnEnter : StateMachineBehaviour
{
    public string cameraName;
    public float ortho;
    public float yValue;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        GameObject camObj = GameObject.Find(cameraName);
        if (camObj != null)
        {
            Camera cam = camObj.GetComponent<Camera>();
            if (cam != null)
            {
                cam.orthographicSize = ortho;
                // The position is rebuilt as a whole vector because transform.position returns a
                // copy, whose components cannot be assigned back.
                cam.transform.position = new Vector3(cam.transform.position.x, yValue, cam.transform.position.z);
            }
            else
            {
                Debug.LogError("Could not find camera component: <b>" + cameraName + "</b>");
            }
        }
        else
        {
            Debug.LogError("Could not find camera object: <b>" + cameraName + "</b>");
        }
    }
}
