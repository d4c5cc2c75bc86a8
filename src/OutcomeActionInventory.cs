/*
 * Applies one inventory change when an outcome runs. If a target hero is set and is not the
 * current party leader, it switches to that hero, then removes and adds items, abilities and
 * devices through the game manager. It then unlocks any trial items and switches back to the
 * original leader. RunAction signals completion before it returns. DrawAction and GetSize describe
 * the same arrays for the node editor, so a new array field needs an entry in all three methods.
 */
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using AdventureCore;

public class OutcomeActionInventory : OutcomeActionBase
{
    /// <summary>
    /// HeroNum.None applies the changes to whoever currently leads the party; any other value
    /// targets that hero even when another hero leads.
    /// </summary>
    public HeroNum HeroTarget = HeroNum.None;
    public ItemData[] ItemsToAdd;
    public ItemData[] ItemsToRemove;
    public AbilityData[] AbilitiesToAdd;
    public AbilityData[] AbilitiesToRemove;
    public AbilityData[] DevicesToAdd;
    public AbilityData[] DevicesToRemove;
    public TrialItemData[] TrialItemsToUnlock;

    public override string ActionName { get { return "Inventory"; } }

	public override OutcomeActionBase Create ()
	{
        return ScriptableObject.CreateInstance<OutcomeActionInventory>();
    }

    public override void RunAction ()
	{
        DynamicDataManager manager = GameManager.instance._dynamicDataManager;
        // Manage hero swap, if needed
        HeroNum previousHero = HeroNum.None;
        // The swap happens only when the target differs from the current leader, so previousHero
        // stays None otherwise and the swap-back block at the end is skipped.
        if (HeroTarget != HeroNum.None && manager.CurrentParty.PartyLeader.Hero != HeroTarget)
        {
            previousHero = manager.CurrentParty.PartyLeader.Hero;
            manager.SwitchHero((int)HeroTarget);
        }

        // Update inventory
        GameManager.instance.RemoveItems(ItemsToRemove);
        // For items, abilities and devices alike, the removal call comes before the addition call.
        GameManager.instance.AddItems(ItemsToAdd);

        // Update abilities
        GameManager.instance.RemoveAbilities(AbilitiesToRemove);
        GameManager.instance.AddAbilities(AbilitiesToAdd);
        GameManager.instance.RemoveDevices(DevicesToRemove);
        GameManager.instance.AddDevices(DevicesToAdd);

        // Mark items for trial mode
        if (TrialItemsToUnlock != null)
        {
            // The null check above covers only an unassigned array; each entry then unlocks
            // itself.
            foreach (TrialItemData trial in TrialItemsToUnlock)
            {
                trial.UnlockTrialItem();
            }
        }

        // Swap back to the hero we were when we entered
        if (previousHero != HeroNum.None)
        {
            // The original leader is restored first, and only then is the HUD refreshed, so
            // inventory, abilities and portrait are redrawn for the hero now in charge; without a
            // swap the HUD is not refreshed here.
            manager.SwitchHero((int)previousHero);
            // Update HUD
            GameManager.instance.Hud.UpdateInventory();
            GameManager.instance.Hud.UpdateAbilities();
            GameManager.instance.Hud.UpdatePortrait();
        }

        // Completion is signalled synchronously; nothing in this action waits on input or
        // animation.
        OnActionFinished();
    }

	public override void DrawAction ()
	{
        if (HeroTarget != HeroNum.None)
        {
            // Each section below is drawn only when its array is non-null and has at least one
            // entry, so unused fields leave no empty headings in the node.
            GUILayout.Label("Hero target: " + HeroTarget.ToString(), NodeEditorGUIUtility.GetCenteredBoldTextStyle());
        }
		if(ItemsToAdd != null && ItemsToAdd.Length > 0)
		{
			GUILayout.Label("Add Items:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(ItemsToAdd);
		}

		if(ItemsToRemove != null && ItemsToRemove.Length > 0)
		{
			GUILayout.Label("Remove Items:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(ItemsToRemove);
		}

		if(AbilitiesToAdd != null && AbilitiesToAdd.Length > 0)
		{
			GUILayout.Label("Add Abilities:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(AbilitiesToAdd);
		}

		if(AbilitiesToRemove != null && AbilitiesToRemove.Length > 0)
		{
			GUILayout.Label("Remove Abilities:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(AbilitiesToRemove);
		}

		if(DevicesToAdd != null && DevicesToAdd.Length > 0)
		{
			GUILayout.Label("Add Devices:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(DevicesToAdd);
		}
		if(DevicesToRemove != null && DevicesToRemove.Length > 0)
		{
			GUILayout.Label("Remove Devices:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(DevicesToRemove);
		}

		if(TrialItemsToUnlock != null && TrialItemsToUnlock.Length > 0)
		{
			GUILayout.Label("Unlock Trial:", NodeEditorGUIUtility.GetCenteredBoldTextStyle());
			NodeEditorGUIUtility.WriteObjectNames(TrialItemsToUnlock);
		}
	}

    public override Rect GetSize()
    {
        // Height starts at four label lines and then grows by each array's own label height; width
        // stays 0, and the rect is used only for its height here.
        Rect totalSize = new Rect(0, 0, 0, NodeEditorGUIUtility.GetLabelHeight() * 4);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(ItemsToAdd);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(ItemsToRemove);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(AbilitiesToAdd);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(AbilitiesToRemove);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(DevicesToAdd);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(DevicesToRemove);
        totalSize.height += NodeEditorGUIUtility.CalcLabelHeightForArray(TrialItemsToUnlock);

        return totalSize;
    }
}
