/*
 * Adjusts the follow camera when an outcome runs. It can set or clear an override of the camera
 * extents, override the base orthographic size and pan to a named target. It can also zoom for a
 * conversation, set or reset the scene camera size, skip the conversation's ending zoom, and
 * attach or snap the camera to the hero. RunAction applies these in a fixed order and finishes
 * immediately, so a pan or zoom started here is not waited for.
 */
using AdventureCore;
using UnityEngine;

[CreateAssetMenu(fileName = "Action", menuName = "ScriptableObjects/Actions/OutcomeSwitchCameraTarget", order = 1)]
public class OutcomeSwitchCameraTarget : OutcomeActionBase
{
    #region Fields
    [Header("Panning")]
    public string CameraPanTarget;
    /// <summary>
    /// 0 means no override; any other value is applied directly as the camera's orthographic size.
    /// </summary>
    public float SceneCameraSizeOverride;
    public bool ClearSceneCameraSizeOverride;
    public float PanTime = 1f;
    public Vector3 ZoomOffset = Vector3.zero;
    public float PanCameraSize = 0f;
    public bool AttachToHero;
    public bool SnapToHero;

    [Header("Convo Zoom")]
    public float NewConvoZoomSize;
    public float NewConvoZoomTime;
    public Vector3 NewConvoZoomOffset = Vector3.zero;
    public bool SkipConvoEndZoom;

    [Header("Extent Override")]
    public string ExtentOverrideName;
    public bool ClearExtentOverride;

    [Header("Misc")]
    public bool OverrideCameraOriginalSize;
    /// <summary>
    /// Used only when OverrideCameraOriginalSize is set.
    /// </summary>
    public float NewCameraOrthoSize = 5.4f;
    #endregion

    #region Properties
    public override string ActionName { get { return "ChangeCameraTarget"; } }
    #endregion

    #region Methods
    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeSwitchCameraTarget>();
    }

    public override void RunAction()
    {
        if(!string.IsNullOrEmpty(ExtentOverrideName))
        {
            GameObject overridePosObj = GameObject.Find(ExtentOverrideName);
            // The object named by ExtentOverrideName is expected to exist and to carry a
            // CameraExtents component.
            CameraExtents extents = overridePosObj.GetComponent<CameraExtents>();
            SceneManager.instance.SetOverrideCameraExtents(extents);
        }

        if (ClearExtentOverride)
        {
            // Checked after the override is set, so with both options set the extents end up
            // cleared.
            SceneManager.instance.ClearOverrideExtents();
        }

        if(OverrideCameraOriginalSize)
        {
            FollowCamera.Instance.OverrideOriginalOrthoSize(NewCameraOrthoSize);
        }

        if (!string.IsNullOrEmpty(CameraPanTarget))
        {
            GameManager.instance.PanToTarget(CameraPanTarget, ZoomOffset, PanTime, PanCameraSize);
        }
        // When both a conversation zoom and SceneCameraSizeOverride are set, both calls run, and
        // the size override is applied last.
        if(NewConvoZoomSize != 0f)
        {
            FollowCamera.Instance.ZoomCamera(NewConvoZoomSize, NewConvoZoomTime, NewConvoZoomOffset);
        }
        if(SceneCameraSizeOverride != 0f)
        {
            FollowCamera.Instance.SetOrthoSize(SceneCameraSizeOverride);
        }

        if(ClearSceneCameraSizeOverride)
        {
            // Falls back to the scene's own OrthoSize when the scene sets one, and otherwise to
            // 5.4, the same value as the NewCameraOrthoSize default. For example, an override of 3
            // with the clear flag also set becomes 3 and is then reset.
            if(SceneManager.instance.SetOrthoSize)
            {
                FollowCamera.Instance.SetOrthoSize(SceneManager.instance.OrthoSize);
            }
            else
            {
                FollowCamera.Instance.SetOrthoSize(5.4f);
            }
        }

        if(SkipConvoEndZoom)
        {
            var convoUi = GameManager.instance.Hud.GetActiveConversationUI();
            // Does nothing when no conversation UI is active.
            if(convoUi)
            {
                convoUi.SkipEndingZoom(true);
            }
        }

        if(AttachToHero)
        {
            SceneManager.instance.AttachCamereaToHero();
        }
        // Runs after AttachToHero, so with both set the camera is attached and then snapped.
        if(SnapToHero)
        {
            FollowCamera.Instance.SnapToHero();
        }
        OnActionFinished();
    }

    public override void DrawAction()
    {
        if (!string.IsNullOrEmpty(CameraPanTarget))
        {
            GUILayout.Label("Camera pan to target " + CameraPanTarget);
        }

        if(AttachToHero)
        {
            GUILayout.Label("Attaching to Hero!");
        }

        if(SnapToHero)
        {
            GUILayout.Label("Snapping to Hero!");
        }
        if(!string.IsNullOrEmpty(ExtentOverrideName))
        {
            GUILayout.Label("Overriding Camera Extents.");
        }

        if(ClearExtentOverride)
        {
            GUILayout.Label("Clearing Extent Overrides");
        }

        if(SceneCameraSizeOverride != 0f)
        {
            GUILayout.Label("Overriding Scene Ortho Size to: " + SceneCameraSizeOverride);
        }

        if (ClearSceneCameraSizeOverride)
        {
            GUILayout.Label("Clearing Scene Camera Size Override");
        }

        if (SkipConvoEndZoom)
        {
            GUILayout.Label("Skipping end of convo zoom");
        }

        if(OverrideCameraOriginalSize)
        {
            GUILayout.Label("Overriding Original Size To : " + NewCameraOrthoSize);
        }
    }
    #endregion
}
