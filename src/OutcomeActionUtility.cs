/*
 * Performs bookkeeping side effects when an outcome runs. These are unlocking a Steam achievement,
 * invoking a UnityEvent, copying the hero's position into saved party data, and a series of
 * operations on GameManager.instance._saveManager. RunAction checks each option in a fixed order
 * and reports finished as soon as they return. Combined save options follow that order; for
 * example, a checkpoint created in a run is cleared again if ClearCheckpointSave is also set.
 * DrawAction labels every active option.
 */
using AdventureCore;
using System;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Action", menuName = "ScriptableObjects/Actions/OutcomeActionUtility", order = 1)]
public class OutcomeActionUtility : OutcomeActionBase
{
    #region Fields
    /// <summary>
    /// Empty means no achievement; any other value is passed as the achievement id, and it is
    /// skipped unless Steam is initialised.
    /// </summary>
    public string UnlockAchievement = "";
    public UnityEvent EventOutcome;

    /// <summary>
    /// Update hero data postion to match current hero position
    /// </summary>
    public bool UpdateHeroDataPosition = false;

    public bool ForceAutosave;

    public bool CreateCheckpointSave;

    public bool ClearCheckpointSave;

    public bool LoadCheckpointSave;

    public bool DoFinalSave;

    public bool EnableNewGamePlusTitle;

    public bool StopAutosaveTimer;

    public bool ResumeAutosaveTimer;
    #endregion

    #region Properties
    public override string ActionName { get { return "Utility"; } }
    #endregion

    #region Methods
    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionUtility>();
    }

    public override void RunAction()
    {
        // Unlock steam achievement
        if (!string.IsNullOrEmpty(UnlockAchievement) && SteamManager.Initialized)
        {
            // SetAchievement only changes the local stats; StoreStats is the call that sends them
            // to Steam.
            SteamUserStats.SetAchievement(UnlockAchievement);
            SteamUserStats.StoreStats();
        }

        if(EventOutcome != null)
        {
            // Listeners run synchronously, before any of the save steps below.
            EventOutcome.Invoke();
        }

        if(UpdateHeroDataPosition && SceneManager.instance != null)
        {
            // Update hero pos
            GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Position = SceneManager.instance.CurrentHero.transform.position;
            // Called after the party leader's position has been overwritten with the current
            // hero's transform position, so it works from the updated data.
            GameManager.instance._dynamicDataManager.ApplyHeroSceneData();
        }

        if(CreateCheckpointSave)
        {
            // Create, clear and load run in that order, followed by the autosave and the final
            // save.
            GameManager.instance._saveManager.CreateCheckpointSave(GameManager.instance._dynamicDataManager);
        }

        if(ClearCheckpointSave)
        {
            GameManager.instance._saveManager.ClearCheckpointSave();
        }

        if(LoadCheckpointSave)
        {
            GameManager.instance._saveManager.LoadCheckpointSave();
        }

        if(ForceAutosave)
        {
            GameManager.instance._saveManager.DoAutosave(GameManager.instance._dynamicDataManager);
        }

        // Do a final save
        if(DoFinalSave)
        {
            // Each final save is named with the current local time down to the second, so two
            // final saves within the same second share a name.
            GameManager.instance._saveManager.SaveGame("HSWAP ACT 2 COMPLETE SAVE " + DateTime.Now.ToString("yyyy.MM.dd.HH.mm.ss"), GameManager.instance._dynamicDataManager, false);
        }

        if(EnableNewGamePlusTitle)
        {
            // SaveOptions is called right after, so the changed option is saved and not only set
            // in memory.
            GameManager.instance._saveManager.Options.altTitle = true;
            GameManager.instance._saveManager.SaveOptions();
        }

        if(StopAutosaveTimer)
        {
            GameManager.instance._saveManager.StopAutosaveTimer();
        }

        if(ResumeAutosaveTimer)
        {
            // Resuming is done through ResetAutosaveTimer.
            GameManager.instance._saveManager.ResetAutosaveTimer();
        }

        OnActionFinished();
    }

    public override void DrawAction()
    {
        if (!string.IsNullOrEmpty(UnlockAchievement))
        {
            GUILayout.Label("Unlock Achievement: " + UnlockAchievement);
        }

        // GetPersistentEventCount counts only listeners set up in the inspector, so listeners
        // added from code are not in this count.
        if(EventOutcome != null && EventOutcome.GetPersistentEventCount() > 0)
        {
            GUILayout.Label("Event with " + EventOutcome.GetPersistentEventCount() + " calls!");
        }

        if(ForceAutosave)
        {
            GUILayout.Label("Forcing Autosave!");
        }

        if(CreateCheckpointSave)
        {
            GUILayout.Label("Creating Checkpoint Save!");
        }

        if(ClearCheckpointSave)
        {
            GUILayout.Label("Clearing Checkpoint Save!");
        }

        if(LoadCheckpointSave)
        {
            GUILayout.Label("Loading Checkpoint Save!");
        }

        if(UpdateHeroDataPosition)
        {
            GUILayout.Label("Force Updating Hero Pos!");
        }

        if(DoFinalSave)
        {
            GUILayout.Label("Creating Final Save!");
        }

        if(EnableNewGamePlusTitle)
        {
            GUILayout.Label("Enabling new game plus title!");
        }

        if(StopAutosaveTimer)
        {
            GUILayout.Label("Stopping autosave timer!");
        }

        if(ResumeAutosaveTimer)
        {
            GUILayout.Label("Resuming autosave timer!");
        }
    }
    #endregion
}
