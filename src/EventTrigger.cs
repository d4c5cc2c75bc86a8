/*
 * Runs outcome sequences for other callers. Trigger runs one fixed sequence, and TriggerString
 * runs the sequence of the first StringToOutcome whose name equals the given string.
 */
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

public class EventTrigger : MonoBehaviour
{
    [SerializeField]
    private OutcomeSequence ThingToTrigger;

    [SerializeField]
    private List<StringToOutcome> stringToOutcomes = new List<StringToOutcome>();

    public void Trigger()
    {
        ThingToTrigger.RunSequence();
    }

    public void TriggerString(string _EventType)
    {
        foreach(StringToOutcome stringToOutcome in stringToOutcomes)
        {
            // The match is exact and case-sensitive. With duplicate names only the first entry
            // runs, and when nothing matches, nothing runs.
            if(stringToOutcome._Name == _EventType)
            {
                stringToOutcome.PerformOutcome();
                break;
            }
        }
    }
}

/// <summary>
/// Links a name to an outcome sequence so that a string can select the sequence.
/// </summary>
[System.Serializable]
public class StringToOutcome
{
    [SerializeField]
    public string _Name;

    [SerializeField]
    private OutcomeSequence _outcome;

    public void PerformOutcome()
    {
        _outcome.RunSequence();
    }

    public override string ToString()
    {
        return _Name;
    }
}
