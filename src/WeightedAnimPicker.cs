/*
 * While its Animator state is active, waits a random time and then applies one animation parameter
 * chosen by weight, repeating for as long as the state runs. Awake sums the weights. OnStateEnter
 * restarts the timer and records whether Pause and Disable parameters exist. OnStateUpdate skips
 * while either of those is true, counts the timer down, then picks an entry, applies it and
 * restarts the timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeightedAnimPicker : StateMachineBehaviour
{
    [System.Serializable]
    public class PickerEntry
    {
        public AnimParamHelper AnimParam;
        public float Weight = 1;
        /// <summary>
        /// An entry with this set still uses up a pick and restarts the timer, but it changes no
        /// parameter.
        /// </summary>
        public bool DoNothing;
    }

    public float MinTimeBetweenActions = 1;
    public float MaxTimeBetweenActions = 1;

    public List<PickerEntry> AnimOptions = new List<PickerEntry>();

    /// <summary>
    /// The sum is computed once in Awake, so weights edited afterwards are not reflected in it.
    /// </summary>
    private float _totalWeight = 0;
    private float _actionTimer = 0;
    private bool _hasPause;
    private bool _hasDisable;

    void Awake()
    {
        _totalWeight = 0;
        for (int i = 0; i < AnimOptions.Count; ++i)
        {
            _totalWeight += AnimOptions[i].Weight;
        }
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ResetActionTimer();

        //performance optimization to prevent the need to search through the animator parameters every time the state updates
        _hasPause = false;
        _hasDisable = false;
        foreach (var parameter in animator.parameters)
        {
            if (parameter.name == "Pause")
                _hasPause = true;
            if (parameter.name == "Disable")
                _hasDisable = true;
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_hasPause && animator.GetBool("Pause"))
            return;

        if (_hasDisable && animator.GetBool("Disable"))
            return;

        // The timer is not reduced while paused or disabled, so the remaining wait resumes where
        // it left off.
        _actionTimer -= Time.deltaTime;
        if (_actionTimer <= 0)
        {
            var actionToTake = PickRandomAction();
            if(actionToTake != null && !actionToTake.DoNothing)
                actionToTake.AnimParam.SetParam(animator);

            ResetActionTimer();
        }
    }

    PickerEntry PickRandomAction()
    {
        // Example with weights 1 and 3 and a draw of 2.5: 2.5 minus 1 is 1.5, then 1.5 minus 3 is
        // -1.5, so the second entry is chosen.
        var pickedEntry = Random.Range(0, _totalWeight);

        for(int i = 0; i < AnimOptions.Count; ++i)
        {
            pickedEntry -= AnimOptions[i].Weight;
            if(pickedEntry <= 0)
            {
                return AnimOptions[i];
            }
        }
        // Returned when the list is empty or the draw outlasts all current weights, and the caller
        // then takes no action.
        return null;
    }

    void ResetActionTimer()
    {
        // The float overload of Random.Range includes both ends, so equal minimum and maximum give
        // a fixed interval.
        _actionTimer = Random.Range(MinTimeBetweenActions, MaxTimeBetweenActions);
    }  
}
