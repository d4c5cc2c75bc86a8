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
        foreach(StringToOutcome byoot in stringToOutcomes)
        {
            if(byoot._Name == _EventType)
            {
                byoot.PerformOutcome();
                break;
            }
        }
    }
}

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
