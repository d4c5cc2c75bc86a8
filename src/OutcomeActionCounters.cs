/*
 * An outcome action that applies each configured counter change in array order and finishes
 * immediately. Its editor code lists the changes and sizes its node to fit them. A null or empty
 * array just finishes.
 */
using System;
using UnityEngine;
using NodeEditorFramework.Utilities;
using AdventureCore;


public class OutcomeActionCounters : OutcomeActionBase
{
    public CounterChange[]    counterChanges = null;

    public override string ActionName
    {
        get { return "Counters"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionCounters>();
    }

    public override void RunAction()
    {
        if ( counterChanges != null )
        {
            for ( int i = 0; i < counterChanges.Length; ++i )
            {
                counterChanges[i].DoChange();
            }
        }

        this.OnActionFinished();
    }

    public override void DrawAction()
    {
        GUILayout.BeginVertical();
        if ( counterChanges != null )
        {
            for ( int i = 0; i < counterChanges.Length; ++i )
            {
                // Entries without a counter are left out of the list, although RunAction still
                // calls DoChange on them.
                if ( counterChanges[i].counter != null )
                {
                    // Equals changes also show the target value; other change types show only the
                    // counter name.
                    if ( counterChanges[i].ChangeType == CounterChangeType.Equals )
                    {
                        GUILayout.Label( counterChanges[i].ChangeType + ": " + counterChanges[i].counter.name + " " + counterChanges[i].Value );
                    }
                    else
                    {
                        GUILayout.Label( counterChanges[i].ChangeType + ": " + counterChanges[i].counter.name );
                    }
                }
            }
        }

        if ( counterChanges == null || counterChanges.Length == 0 )
        {
            GUILayout.Label( "None", NodeEditorGUIUtility.GetCenteredTextStyle() );
        }
        GUILayout.EndVertical();
    }

    public override Rect GetSize()
    {
        // Height starts at five label heights, then gains one more label height when any entries
        // exist, plus one per entry that has a counter. For example, three entries with two
        // counters give 5 + 1 + 2 = 8 label heights.
        Rect size = new Rect(0.0f, 0.0f, 0.0f, NodeEditorGUIUtility.GetLabelHeight() * 5.0f );
        if ( counterChanges != null && counterChanges.Length > 0 )
        {
            size.height += NodeEditorGUIUtility.GetLabelHeight();
            for ( int i = 0; i < counterChanges.Length; ++i )
            {
                if ( counterChanges[i].counter )
                {
                    size.height += NodeEditorGUIUtility.GetLabelHeight();
                }
            }
        }
        return size;
    }
}
