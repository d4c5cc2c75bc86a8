/*
 * Outcome action that runs an optional CustomRoutineBase coroutine and calls OnActionFinished once
 * that routine ends, or right away when none is attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomOutcome : OutcomeActionBase
{
    private const string CUSTOM_OUTCOME_NAME = "Custom Outcome";
    public CustomRoutineBase customScriptToRun;

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<CustomOutcome>();
    }

    public override void RunAction()
    {
        // The instance is a ScriptableObject, which cannot start coroutines, so the SceneManager
        // singleton hosts the coroutine.
        AdventureCore.SceneManager.instance.StartCoroutine(CrRunAction());
    }

    private IEnumerator CrRunAction()
    {
        if (AttachedRoutine != null)
        {
            yield return AttachedRoutine.routine();
        }

        this.OnActionFinished();
    }

    public override string ActionName
    {
      get
      {
        return CUSTOM_OUTCOME_NAME;
      }
    }

    public CustomRoutineBase AttachedRoutine
    {
        get
        {
            return customScriptToRun;
        }
    }
}
