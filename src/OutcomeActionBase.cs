/*
 * Abstract base for outcome actions: each subclass names itself, creates fresh instances of its
 * own type and runs its effect, reporting progress through a finished flag plus confirm and cancel
 * flags that ResetAction clears. A static registry maps each ActionName to a prototype instance
 * found by searching assemblies for implementations. The editor lists names from it and builds new
 * actions by name. GetAvailableOutcomeActions has to run before CreateNewOutcomeAction, because
 * the latter reads the registry without filling it.
 */
using System.Collections.Generic;
using UnityEngine;
using AdventureCore;
using NodeEditorFramework.Utilities;

public abstract class OutcomeActionBase : ScriptableObject
{
    protected bool       _actionFinished = false;
    protected bool       _confirmChosen = false;
    protected bool       _cancelChosen = false;

    public abstract string ActionName
    {
        get;
    }
    
    public abstract OutcomeActionBase Create();
    public abstract void RunAction();

    #region Helper Functions
    public virtual bool IsActionFinished()
    {
        return _actionFinished;
    }

    public virtual void ResetAction()
    {
        _actionFinished = false;
        _confirmChosen = _cancelChosen = false;
    }

    public virtual void OnActionFinished()
    {
        _actionFinished = true;
    }

    public virtual bool WasConfirmChosen()
    {
        return _confirmChosen;
    }

    public virtual bool WasCancelChosen()
    {
        return _cancelChosen;
    }

    public virtual void SetConfirmChosen()
    {
        _confirmChosen = true;
    }

    public virtual void SetCancelChosen()
    {
        _cancelChosen = true;
    }
    #endregion

    #region Editor Functions
    
    public virtual void DrawAction()
    {
        GUILayout.Label( this.ActionName + " action." );
    }

    public virtual Rect GetSize()
    {
        return new Rect( 0.0f, 0.0f, 0.0f, 70.0f );
    }
    #endregion

    #region statics
    static public List<string> GetAvailableOutcomeActions()
    {
        // The registry is built once and reused, and rebuilt only if empty; two implementations
        // sharing an ActionName make Dictionary.Add throw.
        if ( _outcomeActionTypes == null || _outcomeActionTypes.Count == 0 )
        {
            _outcomeActionTypes = new Dictionary<string,OutcomeActionBase>();
            foreach ( OutcomeActionBase outcomeAction in AssemblySearcher.GetImplementations<OutcomeActionBase>() )
            {
                _outcomeActionTypes.Add(outcomeAction.ActionName, outcomeAction);
            }
        }

        List<string> returnVal = new List<string>();
        foreach ( string key in _outcomeActionTypes.Keys ) 
        {
            returnVal.Add( key );
        }

        return returnVal;
    }

    static public OutcomeActionBase CreateNewOutcomeAction( string outcomeAction )
    {
        // An unknown name throws KeyNotFoundException, and an unbuilt registry throws
        // NullReferenceException.
        return _outcomeActionTypes[outcomeAction].Create();
    }

    static Dictionary<string, OutcomeActionBase>    _outcomeActionTypes = null;
    #endregion
}
