/*
 * A serializable description of one Animator parameter change, made of a name, a type and a value
 * for each type, that SetParam applies to any Animator it is given.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimParamHelper
{
    public string ParamName;
    /// <summary>
    /// The default is Trigger, which reads none of the value fields.
    /// </summary>
    public AnimatorControllerParameterType ParamType = AnimatorControllerParameterType.Trigger;
    public int IntParamValue;
    public float FloatParamValue;
    public bool BoolParamValue;

    public void SetParam(Animator animator)
    {
        // A null or empty name skips the call entirely.
        if(string.IsNullOrEmpty(ParamName))
            return;

        // Only the value field that matches ParamType is read, and any other type is ignored.
        if (ParamType == AnimatorControllerParameterType.Bool)
        {
            animator.SetBool(ParamName, BoolParamValue);
        }
        else if (ParamType == AnimatorControllerParameterType.Int)
        {
            animator.SetInteger(ParamName, IntParamValue);
        }
        else if (ParamType == AnimatorControllerParameterType.Float)
        {
            animator.SetFloat(ParamName, FloatParamValue);
        }
        else if (ParamType == AnimatorControllerParameterType.Trigger)
        {
            animator.SetTrigger(ParamName);
        }
    }
}
