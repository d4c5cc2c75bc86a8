/*
 * Defines a piece of trial evidence or a suspect as static data whose state lives in counters:
 * unlock order, description index, presentation block and per-state outcome choices.
 * UnlockTrialItem ranks the item after every item already unlocked in the static data catalog, and
 * GetPresentOutcome picks what plays when the item is presented.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AdventureCore;
using AdvancedInspector;

public class TrialItemData : StaticDataObj
{
    public enum TrialItemType
    {
        None,
        Evidence,
        Suspect
    };
    public TrialItemType ItemType;

    [DontAllowSceneObject]
    public CounterData UnlockOrderCounter;
    public Sprite IconSprite;
    public string TitleText;
    [DontAllowSceneObject]
    public CounterData DescriptionCounter;
    public string[] Descriptions;
    public List<PresentOutcomeData> PresentOutcomes = new List<PresentOutcomeData>();
    public OutcomeSequence DefaultPresentOutcome;
    public CounterData BlockPresentCounter;

    public void UnlockTrialItem()
    {
        // If I'm already unlocked, don't re-assign
        if (UnlockOrderCounter.GetValue() > 0)
        {
            // Returning here keeps the first assigned order, so repeated unlock calls never move
            // the item to the end.
            return;
        }

        // Otherwise find the current highest unlocked order count
        int maxCount = 0;
        // If the other items hold 0, 2 and 3, this item gets 4; items never unlocked hold 0 and do
        // not raise the maximum.
        foreach(KeyValuePair<string, TrialItemData> value in GameManager.instance._staticDataManager._TrialItemDataCatalog)
        {
            TrialItemData compareData = value.Value;
            if(compareData.UnlockOrderCounter.GetValue() > maxCount)
            {
                maxCount = compareData.UnlockOrderCounter.GetValue();
            }
        }

        // Go +1 ahead of that count
        maxCount++;

        // And use it for myself
        UnlockOrderCounter.Set(maxCount);
    }

    public string GetDescriptionText()
    {
        if(Descriptions == null || Descriptions.Length == 0)
        {
            return "";
        }
        if (DescriptionCounter == null)
        {
            return Descriptions[0];
        }

        // The counter value is used directly as the index into Descriptions.
        return Descriptions[DescriptionCounter.GetValue()];
    }

    public bool CanBePresented()
    {
        // A null BlockPresentCounter never blocks presentation.
        if(BlockPresentCounter != null && BlockPresentCounter.GetValue() > 0)
        {
            return false;
        }

        return true;
    }

    // Returns the outcome that should play when this is presented
    public OutcomeSequence GetPresentOutcome()
    {
        if(!CanBePresented())
        {
            return null;
        }

        // Find the first outcome that has a proper trial state counter
        foreach (var outcomeData in PresentOutcomes)
        {
            if (outcomeData.TrialStateCounter.GetValue() > 0)
            {
                return outcomeData.Outcome;
            }
        }

        return DefaultPresentOutcome;
    }

    [Serializable]
    public class PresentOutcomeData
    {
        public CounterData TrialStateCounter;
        public OutcomeSequence Outcome;
    }
}
