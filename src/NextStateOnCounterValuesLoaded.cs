/*
 * Clears a bool parameter on state entry. On each update it compares every listed counter's
 * current value with an integer animator parameter and sets the bool once all of them match, so
 * transitions can wait for counter data. The counter manager is taken from GameManager on first
 * use and cached.
 */
using UnityEngine;
using AdventureCore;

public class NextStateOnCounterValuesLoaded : StateMachineBehaviour {

    [System.Serializable]
    public struct CounterValueCheck
    {
        public CounterData dataToGet;
        /// <summary>
        /// Name of the animator integer parameter holding the value the counter must equal.
        /// </summary>
        public string parameterValue;
    }

    public CounterValueCheck[] valuesToCheck;
    public string loadedParameter = "Loaded";

    CounterManager _counterManager = null;
    CounterManager counterManager
    {
        get
        {
            if(_counterManager == null)
            {
                _counterManager = GameManager.instance._dynamicDataManager.CounterManager;
            }
            return _counterManager;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(loadedParameter, false);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // An empty valuesToCheck sets the loaded flag on the first update.
        bool allSet = true;
        foreach(CounterValueCheck data in valuesToCheck)
        {
            int curValue = counterManager.GetCounterValue(data.dataToGet);

            int requiredVal = animator.GetInteger(data.parameterValue);

            // There is no early exit, so every counter is queried on every update.
            if(curValue != requiredVal)
            {
                allSet = false;
            }
        }

        if(allSet == true)
        {
            // Once set, the flag is not cleared while in this state, even if a counter later
            // changes; only re-entering the state clears it.
            animator.SetBool(loadedParameter, true);
        }
    }
}
