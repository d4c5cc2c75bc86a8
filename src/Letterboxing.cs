using UnityEngine;

/// <summary>
/// Attempts to make any aspect ratio fit a 16:9 ratio
/// if the computer has a 16:9 ratio, nothing will happen
/// otherwise, we'll attempt to add letterboxing to the top/bottom
/// or pillarboxing to the left/right to imitate the correct ratio            
/// </summary>
[RequireComponent(typeof(Camera))]
public class Letterboxing : MonoBehaviour
{
    // private access
    float wantedAspectRatio = 16f / 9f;
    

	#region Initialize
	private void Awake()
    {
        Camera _camera = GetComponent<Camera>();

        // Example: 1920x1200 gives 1.6 against the wanted 1.778.
        float windowAspect = (float)Screen.width/(float)Screen.height;

        //if we are approximately the correct aspect ratio, do nothing
        float windowCheck = (int)(windowAspect*100)/100f;
        float wantedCheck = (int)(wantedAspectRatio*100)/100f;
        if (windowCheck==wantedCheck)
        {
            
            _camera.rect = new Rect(0, 0, 1.0f, 1.0f);
            return;
        }
            
        // otherwise, we're going to want to make it so we are
        // in the wanted aspect ratio
        if (windowAspect > wantedAspectRatio)
        {
            // Example: a 21:9 window (2.333) gives 0.238, so the view starts at x 0.119 with width
            // 0.762.
            float pillarbarScale = 1.0f - (wantedAspectRatio / windowAspect);
			_camera.rect = new Rect(pillarbarScale / 2f,0,1.0f-pillarbarScale,1.0f);
        }
        else
        {
            // Example: 1.6 gives 0.1, so the view starts at y 0.05 with height 0.9.
            float letterbarScale = 1.0f - (windowAspect / wantedAspectRatio);
			_camera.rect = new Rect(0,letterbarScale / 2f,1.0f,1.0f-letterbarScale);
        }

    }
    #endregion

    #region updating
    // called when we're manually updating our aspect ratio
    public void UpdateLetterboxing()
    {     
        // Recomputes from the current Screen size. Awake keeps no other state, so repeat calls are
        // harmless.
        Awake();
    }
    #endregion

    #region debug
    // Debug: used to automatically fix the camera's aspect ratios when turning it on in the editor
    private void OnEnable()
    {
        Awake();
    }

    // Debug: used to manually switch the aspect ratio in the sidebar
    [ContextMenu("TestAspect")]
    void SwitchAspect()
    {
        Awake();
    }
    #endregion
}
