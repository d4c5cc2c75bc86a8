using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the blur shows in the editor.
/// </summary>
[ExecuteInEditMode]
public class RadialBlur : MonoBehaviour
{
    public Shader rbShader;
    public float blurAmount = 1f;
    private Material rbMaterial;

    Material GetMaterial()
    {
        if (rbMaterial == null)
        {
            // Created once, on first use. HideAndDontSave keeps it out of the hierarchy and out of
            // saved scenes.
            rbMaterial = new Material(rbShader);
            rbMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        return rbMaterial;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (rbShader == null)
        {
            Debug.LogError("Shader Missing!");
            return;
        }
    }

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        GetMaterial().SetTexture("_MainTex", source);

        // These two are exposed in the shader
        GetMaterial().SetFloat("_BlurAmount", blurAmount);

        // The blit has no source, so the camera image reaches the shader only through the _MainTex
        // set above.
        Graphics.Blit(null, destination, GetMaterial());
    }
}
