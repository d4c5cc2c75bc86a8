/*
 * Starts an optional NPC goal sequence and moves each listed NPC to a scene through the NPC
 * manager, then finishes at once. DrawAction lists the same settings, or "None." when neither is
 * set.
 */
using NodeEditorFramework.Utilities;
using UnityEngine;
using AdventureCore;
using NodeEditorFramework;
using System.Collections.Generic;

public class OutcomeActionNPCGoal : OutcomeActionBase
{
    public NPCGoalSequence Sequence;
    public List<NPCStateData> NPCStateUpdates = new List<NPCStateData>();

    public override string ActionName { get { return "NPC Goal"; } }

	public override OutcomeActionBase Create ()
	{
        return ScriptableObject.CreateInstance<OutcomeActionNPCGoal>();
    }

    public override void RunAction ()
	{
        // A Unity object tests false when it is null or destroyed, so an unassigned sequence is
        // skipped.
        if (Sequence) // Goal not null
        {
            Sequence.StartSequence();
        }

        // Update NPC states, if needed
        foreach (NPCStateData npcUpdate in NPCStateUpdates)
        {
            // Entries are applied in list order, so a later entry for the same NPC is applied
            // after an earlier one.
            GameManager.instance.NPCManager.SetNPCSceneLocation(
                npcUpdate.Id,
                npcUpdate.Scene,
                npcUpdate.StartPosObject,
                npcUpdate.UseScenePosition);
        }

        // The sequence is started but not waited on; the action completes right away.
        OnActionFinished();
    }

	public override void DrawAction ()
	{
        bool somethingSet = false;
        if (Sequence) // Something selected
        {
            GUILayout.Label("Running " + Sequence.name);
            somethingSet = true;
        }
        if (NPCStateUpdates.Count > 0)
        {
            somethingSet = true;
            // Entries with a null element or no Id get no label but still count toward
            // somethingSet.
            foreach (NPCStateData update in NPCStateUpdates)
            {
                if (update != null && update.Id != null)
                    GUILayout.Label("Updating NPC State for " + update.Id.name);
            }
        }
        if (! somethingSet)
        {
            GUILayout.Label("None.");
        }
    }
}
