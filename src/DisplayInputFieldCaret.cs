/*
 * Coroutine that waits one frame, then finds the InputField's caret child, named after the field
 * plus " Input Caret". It gives that child's CanvasRenderer the default UI material with a white
 * texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DisplayInputFieldCaret : UIBehaviour
{
    public InputField inputField;

    IEnumerator StartCaret()
    {
        // The one-frame wait gives the field a frame to create its caret child before Find runs.
        yield return null;
        if (inputField == null)
            inputField = this.GetComponent<InputField>();

        if (inputField != null)
        {
            Transform tran = inputField.transform.Find(inputField.transform.name + " Input Caret");
            Debug.Log(tran);
            tran.GetComponent<CanvasRenderer>().SetMaterial(Graphic.defaultGraphicMaterial, Texture2D.whiteTexture);
        }
    }
}
