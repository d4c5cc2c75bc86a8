/*
 * An outcome action that applies animator parameter sets through GameManager and can also play a
 * one-shot hero animation. It hands OnActionFinished to GameManager as a callback, and
 * WaitForAnimFinish decides whether the action also flags itself finished at once or leaves that
 * to the callback. DrawAction only lists the configured parameters and animation as editor labels.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using AdventureCore;

public class OutcomeActionAnimation : OutcomeActionBase
{
    public bool                             WaitForAnimFinish = false;
    public AnimParamSet[]                   AnimParams = null;
    public OneShotAnimation.Id              Animation = OneShotAnimation.Id.None;

    public override string ActionName
    {
        get { return "Animation"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionAnimation>();
    }

    public override void RunAction()
    {
        if ( AnimParams != null && AnimParams.Length > 0 )
        {
            for ( int i = 0; i < AnimParams.Length; ++i )
            {
                GameManager.instance.SetAnimParams( AnimParams[i], this.OnActionFinished );
                // Without waiting, finish is flagged after each parameter set; the base
                // OnActionFinished only sets a bool, so repeating it per entry changes nothing.
                if ( !WaitForAnimFinish )
                {
                    this.OnActionFinished();
                }
            }
        }

        if ( Animation != OneShotAnimation.Id.None )
        {
            GameManager.instance.PlayOneShotAnimation( Animation, this.OnActionFinished );
        }
        else if ( !WaitForAnimFinish || AnimParams == null || AnimParams.Length == 0 )
        {
            this.OnActionFinished();
        }
    }

    public override void DrawAction()
    {
        if ( AnimParams != null && AnimParams.Length > 0 )
        {
            for ( int i = 0; i < AnimParams.Length; ++i )
            {
                GUILayout.Label( "Set " + AnimParams[i].ParamName + " on object " + AnimParams[i].ObjectName );
            }
        }

        if ( Animation != OneShotAnimation.Id.None )
        {
            GUILayout.Label( "Play " + Animation.ToString() + " anim on hero." );
        }
    }
}
