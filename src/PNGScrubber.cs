using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs in edit mode as well as play mode.
/// </summary>
[ExecuteInEditMode]
public class PNGScrubber : MonoBehaviour
{
    public string animName;
    public int frameNumber;

    public bool isAnimLoaded {get { return animLoaded; } }
    public int frameCount 
    { 
        get 
        {
            // Before loading, frames is not relied on and zero is reported.
            if (!isAnimLoaded)
                return 0;
            else
                return frames.Length;
        }
    }

    //private properties
    SpriteRenderer sr; //sprite renderer screen
    Sprite[] frames; // array of frames to display
    bool animLoaded = false; // is the anim currently loaded?
    /// <summary>
    /// A value of -1 means no frame has been shown yet.
    /// </summary>
    int currentFrameNum = -1; // current frame we're on
}
