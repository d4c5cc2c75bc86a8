/*
 * Applies a configurable set of courtroom changes when an outcome runs. Each public field is an
 * independent option, and RunAction checks them one after another in a fixed order. It calls into
 * SceneManager.instance.TrialManager for testimony, zoom, camera and hint state, and into
 * GameManager.instance.Hud for the court record and on-screen buttons and images. Several options
 * can be set on one asset, and because the order is fixed, a later option can undo an earlier one.
 * DrawAction summarises the same options as GUILayout labels, and Create supplies a fresh instance
 * of this action type.
 */
using AdventureCore;
using static AdventureCore.TrialZoom;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Instances are assets made through the Unity asset menu, so field values live on the asset and
/// any value RunAction writes back into a field stays there for later runs.
/// </summary>
[CreateAssetMenu(fileName = "Action", menuName = "ScriptableObjects/Actions/OutcomeActionTrial", order = 1)]
public class OutcomeActionTrial : OutcomeActionBase
{
    #region Fields
    [AdvancedInspector.DontAllowSceneObjectAttribute]
    public TestimonySequence Testimony;
    public bool EndTestimony;
    public TrialZoomTargets TrialZoomTarget;
    public bool EndTrialZoom;

    /// <summary>
    /// None is the off value; any other speaker id locks the trial camera on that speaker, but only
    /// when a TrialManager exists.
    /// </summary>
    public ConversationSpeaker.SpeakerIdTypes LockCameraOnNPC = ConversationSpeaker.SpeakerIdTypes.None;
    public bool EndCameraLock;
    public bool ShowCourtRecord;
    public TrialWindow.TrialWindowViews CourtRecordView = TrialWindow.TrialWindowViews.List;
    /// <summary>
    /// Has an effect only together with ShowCourtRecord, and when set it also switches
    /// AllowPresentOnCourtRecordView on.
    /// </summary>
    public bool ForcePresentOnCourtRecordView;
    public bool AllowPresentOnCourtRecordView;
    public bool AllowMultiplePresent;
    public bool HideCourtRecord;
    public bool ResetTestimonyPressButtons;

    public TrialItemData ConvoImageToShow = null;
    public TrialItemData CenteredConvoImageToShow = null;
    public bool ShowLastItemPresented;
    public bool HideConvoImage;
    public bool UpdateTestimonyIndicators = false;
    /// <summary>
    /// -1 means leave the testimony index alone; any other value, including 0, is passed unchanged
    /// to SetTestimonyIndex.
    /// </summary>
    public int ForceSetTestimonyIndex = -1;
    public bool ShowCourtDefenseButtons = false;
    public bool ShowCourtMenuButton;
    public bool HideCourtMenuButton;
    public bool ShowTyziasTestimonyHint = false;
    /// <summary>
    /// Copied into the TrialManager only when non-empty, so an empty list leaves the manager's
    /// existing hint items in place.
    /// </summary>
    public List<TrialItemData> TyziasTrialItemHints = new List<TrialItemData>();
    public bool ClearTyziasHints = false;
    public bool ShowCourtHintButton = false;
    public bool HideCourtHintButton = false;

    public bool RestoreCourtRecord = false;
    #endregion

    #region Properties
    public override string ActionName { get { return "Trial"; } }
    #endregion

    #region Methods
    /// <summary>
    /// Returns a new instance with default field values, not a copy of this asset's settings.
    /// </summary>
    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionTrial>();
    }

    /// <summary>
    /// Runs synchronously: every set option is applied in the order below, and OnActionFinished is
    /// called once all the calls have returned.
    /// </summary>
    public override void RunAction()
    {
        if (Testimony != null)
        {
            SceneManager.instance.TrialManager.RunTestimonySequence(Testimony);
        }

        // Checked after starting a testimony, so setting both Testimony and EndTestimony starts
        // the sequence and then ends it in the same run.
        if (EndTestimony)
        {
            SceneManager.instance.TrialManager.EndTestimonySequence();
        }

        // None is the off value; as with testimony, setting both a target and EndTrialZoom
        // activates the zoom and then ends it straight away.
        if (TrialZoomTarget != TrialZoomTargets.None)
        {
            SceneManager.instance.TrialManager.ActivateTrialZoom(TrialZoomTarget);
        }

        if (EndTrialZoom)
        {
            SceneManager.instance.TrialManager.EndTrialZoom();
        }

        if (ShowCourtHintButton)
        {
            GameManager.instance.Hud.CourtTrialButtons.ShowCourtHintButton();
        }

        if (HideCourtHintButton)
        {
            GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
        }

        if (ShowCourtRecord)
        {
            if (ForcePresentOnCourtRecordView)
            {
                // This writes to the asset field itself, so AllowPresentOnCourtRecordView remains
                // true on the asset after the first run with forced presenting.
                AllowPresentOnCourtRecordView = true;
            }
            GameManager.instance.Hud.ShowCourtRecord(CourtRecordView, ForcePresentOnCourtRecordView, AllowPresentOnCourtRecordView, AllowMultiplePresent);
        }

        // Skipped when the scene has no TrialManager.
        if (RestoreCourtRecord && SceneManager.instance.TrialManager != null)
        {
            SceneManager.instance.TrialManager.RestoreCourtRecord();
        }

        // Checked after ShowCourtRecord and RestoreCourtRecord, so an asset with both show and
        // hide set ends with the record closed.
        if (HideCourtRecord)
        {
            GameManager.instance.Hud.CloseCourtRecord();
        }

        if (ResetTestimonyPressButtons)
        {
            SceneManager.instance.TrialManager.ResetTestimonyFirstPass();
        }

        // The image options run in sequence: the regular image first, then the centered one, then
        // the last presented item, and finally the hide.
        if (ConvoImageToShow != null)
        {
            GameManager.instance.Hud.CourtTrialButtons.ShowCourtConvoImage(ConvoImageToShow.IconSprite);
        }

        if (CenteredConvoImageToShow != null)
        {
            // The regular convo image is hidden first so that only the centered image is on
            // screen.
            GameManager.instance.Hud.CourtTrialButtons.HideCourtConvoImage();
            GameManager.instance.Hud.CourtTrialButtons.ShowCourtCenteredConvoImage(CenteredConvoImageToShow.IconSprite);
        }

        if (ShowLastItemPresented)
        {
            // Reuses the regular image slot with the sprite of TrialManager.LastItemPresented,
            // replacing anything ConvoImageToShow put there earlier in this run.
            GameManager.instance.Hud.CourtTrialButtons.ShowCourtConvoImage(SceneManager.instance.TrialManager.LastItemPresented.IconSprite);
        }

        if (HideConvoImage)
        {
            // Runs after every show option above and hides both slots; for example,
            // ConvoImageToShow plus HideConvoImage leaves no image visible.
            GameManager.instance.Hud.CourtTrialButtons.HideCourtConvoImage();
            GameManager.instance.Hud.CourtTrialButtons.HideCeneteredCourtConvoImage();
        }

        if(UpdateTestimonyIndicators && SceneManager.instance.TrialManager != null)
        {
            SceneManager.instance.TrialManager.UpdateTestimonyIndicators();
        }

        if(ForceSetTestimonyIndex != -1)
        {
            SceneManager.instance.TrialManager.SetTestimonyIndex(ForceSetTestimonyIndex);
        }

        if(ShowCourtDefenseButtons)
        {
            GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
        }

        if(LockCameraOnNPC != ConversationSpeaker.SpeakerIdTypes.None && SceneManager.instance.TrialManager != null)
        {
            SceneManager.instance.TrialManager.LockCameraOnNPC(LockCameraOnNPC);
        }

        // Evaluated after the lock, so setting both LockCameraOnNPC and EndCameraLock locks and
        // then unlocks in the same run.
        if(EndCameraLock && SceneManager.instance.TrialManager != null)
        {
            SceneManager.instance.TrialManager.UnlockCamera();
        }

        if(ShowCourtMenuButton)
        {
            GameManager.instance.Hud.CourtTrialButtons.ShowCourtMenuButton();
        }

        if(HideCourtMenuButton)
        {
            GameManager.instance.Hud.CourtTrialButtons.HideCourtMenuButton();
        }

        if(ShowTyziasTestimonyHint && SceneManager.instance.TrialManager != null)
        {
            // This only ever assigns true, because the branch runs only when the flag is set; a
            // false value leaves the manager's current setting unchanged.
            SceneManager.instance.TrialManager.ShowTyziasTestimonyHint = ShowTyziasTestimonyHint;
        }
        if (TyziasTrialItemHints != null && TyziasTrialItemHints.Count > 0 && SceneManager.instance.TrialManager != null)
        {
            // A new list is built from the asset's list, so later adds or removes on either list
            // do not appear in the other.
            SceneManager.instance.TrialManager.TyziasHintTrialItems = new List<TrialItemData>(TyziasTrialItemHints);
        }

        if(ClearTyziasHints && SceneManager.instance.TrialManager != null)
        {
            // Called after the hint items above are assigned.
            SceneManager.instance.TrialManager.ClearTyziasHints();
        }

        // Called unconditionally, even when no option was set.
        OnActionFinished();
    }

    /// <summary>
    /// Shows one GUILayout label per active option, using the same off values as RunAction (null,
    /// None, false, -1, empty list), and changes no state.
    /// </summary>
    public override void DrawAction()
    {
        if(Testimony != null)
        {
            GUILayout.Label("Trigger Testimony: " + Testimony);
        }

        if(TrialZoomTarget != TrialZoomTargets.None)
        {
            GUILayout.Label("Trial zoom to " + TrialZoomTarget.ToString());
        }

        if (EndTestimony)
        {
            GUILayout.Label("Ending Testimony!");
        }

        if (EndTrialZoom)
        {
            GUILayout.Label("Ending Trial Zoom!");
        }

        if (ShowCourtRecord)
        {
            GUILayout.Label("Showing Court Record View: " + CourtRecordView.ToString() + "!");
            // Allowing present on its own gets no label; only forced presenting is shown, worded
            // by whether multiple presents are allowed.
            if(ForcePresentOnCourtRecordView && !AllowMultiplePresent)
            {
                GUILayout.Label("Forcing present!");
            }
            else if(ForcePresentOnCourtRecordView && AllowMultiplePresent)
            {
                GUILayout.Label("Forcing multiple present!");
            }
        }

        if(HideCourtRecord)
        {
            GUILayout.Label("Hiding Court Record!");
        }

        if (ResetTestimonyPressButtons)
        {
            GUILayout.Label("Reseting Testimony Press/Present Buttons!");
        }

        if(ConvoImageToShow != null)
        {
            GUILayout.Label("Showing image of " + ConvoImageToShow.name);
        }

        if(CenteredConvoImageToShow != null)
        {
            GUILayout.Label("Showing CENTERED image of " + CenteredConvoImageToShow.name);
        }

        if(ShowLastItemPresented)
        {
            GUILayout.Label("Showing last item presented!");
        }

        if(HideConvoImage)
        {
            GUILayout.Label("Hiding convo image!");
        }

        if (UpdateTestimonyIndicators)
        {
            GUILayout.Label("Updating Testimony indicators!");
        }

        if(ForceSetTestimonyIndex != -1)
        {
            GUILayout.Label("Setting Testimony Index to " + ForceSetTestimonyIndex);
        }

        if(ShowCourtDefenseButtons)
        {
            GUILayout.Label("Showing court menu button");
        }

        if(LockCameraOnNPC != ConversationSpeaker.SpeakerIdTypes.None)
        {
            GUILayout.Label("Locking camera on NPC " + LockCameraOnNPC);
        }

        if(EndCameraLock)
        {
            GUILayout.Label("End camera lock on NPC");
        }

        if(ShowCourtMenuButton)
        {
            GUILayout.Label("Show Court Menu Button");
        }

        if(HideCourtMenuButton)
        {
            GUILayout.Label("Hide Court Menu Button");
        }

        if(ShowTyziasTestimonyHint)
        {
            GUILayout.Label("Showing Tyzias testimony hint!");
        }

        if(TyziasTrialItemHints != null && TyziasTrialItemHints.Count > 0)
        {
            // Adds one label per hint item, using each item's asset name.
            for (int i = 0; i < TyziasTrialItemHints.Count; ++i)
            {
                GUILayout.Label("Showing Tyzias hint for item " + TyziasTrialItemHints[i].name);
            }
        }

        if(ClearTyziasHints)
        {
            GUILayout.Label("Clearing Tyzias hints!");
        }

        if(ShowCourtHintButton)
        {
            GUILayout.Label("Showing court hint button!");
        }

        if(HideCourtHintButton)
        {
            GUILayout.Label("Hiding court hint button!");
        }

        if(RestoreCourtRecord)
        {
            GUILayout.Label("Restoring court record!");
        }
    }
    #endregion
}
