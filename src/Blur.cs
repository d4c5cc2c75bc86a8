/*
 * Acts as a full-screen image effect that renders the camera image through a material built from
 * rbShader, with blurAmount feeding the shader's _Blur value. The DoBlur coroutines ramp that
 * amount between 0 and 1 over blurStartLength seconds and keep yielding until the caller's isDone
 * delegate returns true. They then either set the scene's zoom target or invoke a completion
 * callback. The material is created on first use and discarded whenever inspector values change,
 * so the next render rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdventureCore;

[ExecuteInEditMode]
public class Blur : MonoBehaviour
{
    public Shader rbShader;
    private Material rbMaterial;

    [SerializeField, Range(0, 1)]
    private float blurAmount;
    /// <summary>
    /// Seconds the ramp in DoBlur takes to go from one end to the other; for example, zooming in,
    /// after 0.075 s the amount is 0.5.
    /// </summary>
    private float blurStartLength = .15f;

    public float BlurAmount
    {
        get
        {
            return blurAmount;
        }
        set
        {
            blurAmount = value;
            // Scripted values are kept in 0..1; the inspector Range attribute covers edits made
            // there.
            blurAmount = Mathf.Clamp01(blurAmount);
        }
    }

    Material GetMaterial()
    {
        if (rbMaterial == null)
        {
            rbMaterial = new Material(rbShader);
            // HideAndDontSave keeps the runtime material out of the hierarchy and out of saved
            // scenes.
            rbMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        return rbMaterial;
    }

    void Start()
    {
        if (rbShader == null)
        {
            Debug.LogError("Shader Missing!");
            return;
        }

    }


    public IEnumerator DoBlur(ZoomTarget target, bool zoomIn, isDone doneCondition)
    {
        float elapsedTime = 0f;

        // If doneCondition is already true, the amount is never changed. Mathf.Lerp clamps its t,
        // so after blurStartLength the amount holds its end value until doneCondition turns true.
        while(!doneCondition())
        {
            BlurAmount = Mathf.Lerp(zoomIn ? 0 : 1, zoomIn ? 1 : 0, elapsedTime / blurStartLength);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Only a finished zoom-in with a target updates the zoom target; zooming out leaves it
        // unchanged.
        if(zoomIn && target != null)
        {
            SceneManager.instance.SetCurrentZoomTarget(target);
        }

        yield return null;
    }

    public IEnumerator DoBlur(bool zoomIn, isDone doneCondition, Action _onComplete = null)
    {
        float elapsedTime = 0f;

        while (!doneCondition())
        {
            BlurAmount = Mathf.Lerp(zoomIn ? 0 : 1, zoomIn ? 1 : 0, elapsedTime / blurStartLength);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        if(_onComplete != null)
        {
            _onComplete();
        }

        yield return null;
    }

    public void StopBlur()
    {
        BlurAmount = 0;
    }

    private void OnValidate()
    {
        if (rbMaterial != null)
        {
            // Dropping the material makes GetMaterial build a fresh one, so a changed rbShader
            // takes effect on the next render.
            DestroyImmediate(rbMaterial);
        }
        rbMaterial = null;
    }

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        GetMaterial().SetTexture("_GrabTexture", source);

        // These two are exposed in the shader
        GetMaterial().SetFloat("_Blur", blurAmount);

        // The image reaches the shader through _GrabTexture, set above, rather than through Blit's
        // source argument, which is null here.
        Graphics.Blit(null, destination, GetMaterial());
    }

    /// <summary>
    /// DoBlur polls this once per frame; returning true ends the ramp.
    /// </summary>
    public delegate bool isDone();
}
