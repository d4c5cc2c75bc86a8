/*
 * On state entry, activates or deactivates one object. It is found by tag plus name prefix, or by
 * exact name through GameObject.Find when no tag is set. If neither finds it, every loaded
 * Transform is scanned for an exact name, which also reaches inactive objects that Find cannot
 * see.
 */
using UnityEngine;

public class SetObjectEnabledInScene : StateMachineBehaviour {
    public string objName;
    public string objTag;
    public bool enable;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        GameObject objInScene = null;
        if (objTag.Length > 0 && objTag != string.Empty && objTag != null)
        {
            GameObject[] arrObjInScene = GameObject.FindGameObjectsWithTag(objTag);
            foreach (GameObject curObj in arrObjInScene)
            {
                // Later matches replace earlier ones, so the last tagged object in the array is
                // used.
                if (curObj.name.StartsWith(objName))
                {
                    objInScene = curObj;
                }
            }
        }
        else
        {
            objInScene = GameObject.Find(objName);
        }

        if (objName.Length > 0 && objInScene == null)
        {
            // FindObjectsOfTypeAll also returns inactive objects and assets that are not in a
            // scene; the first exact name match is taken.
            Transform[] resourcesList = Resources.FindObjectsOfTypeAll<Transform>();
            for (int i = 0; i < resourcesList.Length; i++)
            {
                if (resourcesList[i].name == objName)
                {
                    objInScene = resourcesList[i].gameObject;
                    break;
                }
            }
        }

        if (objInScene != null)
        {
            objInScene.SetActive(enable);
        }
    }

}
