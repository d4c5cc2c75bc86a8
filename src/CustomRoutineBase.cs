/*
 * A ScriptableObject base for scripted coroutines; subclasses override routine and get helpers
 * that queue text messages through GameManager and read SceneManager's current hero.
 */
using System.Collections;
using UnityEngine;
using AdventureCore;

[System.Serializable]
public class CustomRoutineBase : ScriptableObject
{
    public virtual IEnumerator routine()
    {
        yield break;
    }

    protected void DisplayMessage( string[] msg )
    {
        GameManager.instance.QueueMessages( msg, null );
    }

    protected void DisplayMessage( string msg )
    {
        this.DisplayMessage( new string[] { msg } );
    }

    protected Hero Player
    {
        get
        {
            return SceneManager.instance.CurrentHero;
        }
    }
}
