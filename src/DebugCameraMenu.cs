/*
 * Keeps a size slider and text field in step with the main camera's FollowCamera ortho size every
 * frame. When UnlockCamera is on, moves the camera with the arrow keys at the speed typed into
 * CameraSpeed. UI callbacks push slider or field values back to the camera, toggle its debug mode
 * and start a new game from the default save. Another callback swaps the sprite on the object
 * tagged MainBackgroundImage for a PNG read from disk.
 */
using UnityEngine;
using UnityEngine.UI;
using AdventureCore;
using System.IO;

public class DebugCameraMenu : MonoBehaviour
{

    public InputField CameraSizeText;
    public Slider CameraSizeSlider;
    public Toggle UnlockCamera;
    public InputField CameraSpeed;
    /// <summary>
    /// Upper limit shared by the slider and by typed sizes.
    /// </summary>
    public float MaxCameraSize = 15;

    /// <summary>
    /// Name without extension; ".png" is applied when loading.
    /// </summary>
    public string OverrideBGImageFilename = "BGOverride";

    void Start()
    {
        CameraSizeSlider.maxValue = MaxCameraSize;
        // Default pan speed in world units per second.
        CameraSpeed.text = (10).ToString();
        UnlockCamera.isOn = false;
    }

    void Update()
    {
        // The fields are rewritten from the camera every frame, so they show its current size
        // rather than the last typed text.
        RefreshValues();

        // Translate moves along the camera's local axes; at speed 10 with a 0.02 s frame, each
        // held key moves it 0.2 units.
        if (UnlockCamera.isOn)
        {
            FollowCamera cam = AdventureCore.GameManager.instance.MainCamera.GetComponent<FollowCamera>();
            float speed = 0;
            // A speed that does not parse turns panning off without an error.
            if (float.TryParse(CameraSpeed.text, out speed))
            {
                // Y is up
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    cam.transform.Translate(0, speed * Time.deltaTime, 0);
                }
                // Y is down
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    cam.transform.Translate(0, -speed * Time.deltaTime, 0);
                }
                // x is left
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    cam.transform.Translate(-speed * Time.deltaTime, 0, 0);
                }
                // X is right
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    cam.transform.Translate(speed * Time.deltaTime, 0, 0);
                }
            }
        }
    }

    public void OnCameraSliderSizeChange()
    {
        // The slider's maxValue already caps this value, so no clamp is applied here.
        AdventureCore.GameManager.instance.MainCamera.GetComponent<FollowCamera>().SetOrthoSize(CameraSizeSlider.value);
    }

    public void OnCameraInputFieldChange()
    {
        float newValue = 0;
        if (float.TryParse(CameraSizeText.text, out newValue))
        {
            // For example, typing 20 with MaxCameraSize 15 sets size 15, and a negative entry
            // becomes 0.
            newValue = Mathf.Clamp(newValue, 0, MaxCameraSize);
            AdventureCore.GameManager.instance.MainCamera.GetComponent<FollowCamera>().SetOrthoSize(newValue);
        }
    }

    public void OnUnlockCameraToggled()
    {
        AdventureCore.GameManager.instance.MainCamera.GetComponent<FollowCamera>().ToggleDebugCamera(UnlockCamera.isOn);
    }

    public void OnLoadBGOverrideClick()
    {
        GameObject go = GameObject.FindGameObjectWithTag("MainBackgroundImage");
        if (!go)
            return;

        // ChangeExtension adds or replaces the extension, so the file read is the override name
        // with ".png".
        string filePath = Path.ChangeExtension(GetOverrideImageFilepath(), ".png");
        // LoadImage resizes the texture to the image's own dimensions, so the initial 2x2 does not
        // limit it.
        Texture2D tex = new Texture2D(2, 2);
        if (System.IO.File.Exists(filePath))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(filePath);
            tex.LoadImage(bytes);
            // The pivot at 0.5, 0.5 centres the sprite on the background object; if the file is
            // missing, the current sprite stays.
            go.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void OnDebugNewGameClick()
    {
        // The flag is set before the load call so it is already in place when loading starts.
        GameManager.instance.ForceLoadSceneLoadModule = true;
        GameManager.instance.LoadEp1DefaultSave();
    }

    void RefreshValues()
    {
        // Returns early so the menu does nothing while no GameManager exists.
        if (GameManager.instance == null) return;
        float cameraSize = AdventureCore.GameManager.instance.MainCamera.GetComponent<FollowCamera>().GetOrthoSize();
        CameraSizeText.text = (cameraSize).ToString();
        CameraSizeSlider.value = cameraSize;
    }

    string GetOverrideImageFilepath()
    {
        if (Application.isEditor)
        {
            // In the editor the file comes from a fixed local folder instead of the build
            // location.
            return @"C:/dev/temp/Override/" + OverrideBGImageFilename;
        }
        else
        {
            string exeLocation = Application.dataPath;

            // on mac we need to move up 2 directories
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On a Mac player dataPath is the bundle's Contents folder, so going up two levels
                // reaches the folder holding the app. On Windows it is the _Data folder, so going
                // up one level reaches the executable's folder. Other platforms use dataPath
                // unchanged.
                exeLocation += "/../../";
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                exeLocation += "/../";
            }

            return Path.Combine(exeLocation, OverrideBGImageFilename);
        }
    }

}
