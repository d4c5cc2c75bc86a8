/*
 * An outcome action that plays a video clip on the scene's movie player and finishes when the
 * player reports the video finished. Before playing, it may override pause-on-last-frame, flip the
 * stop-music flag and turn on screen covering. OnVideoEnd unsubscribes, flips the music flag back
 * and clears covering only if this action turned it on, then flags completion. Without a movie
 * player, it logs an error and finishes at once.
 */
using System;
using System.IO;
using UnityEngine;
using AdventureCore;

public class OutcomeActionCutscene : OutcomeActionBase
{
    public string   ClipToPlay = null;
    public bool     OverridePauseOnLastFrame = false;
    public bool     NewPauseOnLastFrameSetting = false;
    public bool     OverrideStopMusicFlag = false;
    public bool     CoverScreenWhileLoading = false;

    /// <summary>
    /// This records whether this action turned covering on, so OnVideoEnd resets only a setting it
    /// changed itself.
    /// </summary>
    bool            coverScreenSet = false;

    public override string ActionName
    {
        get { return "Cutscene"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionCutscene>();
    }

    public override void RunAction()
    {
        if ( SceneManager.instance != null && SceneManager.instance.SceneMoviePlayer != null )
        {
            if ( OverridePauseOnLastFrame )
            {
                SceneManager.instance.SceneMoviePlayer.PauseOnLastFrame = NewPauseOnLastFrameSetting;
            }

            if ( OverrideStopMusicFlag )
            {
                // This is a toggle rather than a set; for example, a false flag becomes true for
                // this clip and OnVideoEnd turns it back to false.
                SceneManager.instance.SceneMoviePlayer._stopMusic = !SceneManager.instance.SceneMoviePlayer._stopMusic;
            }

            SceneManager.instance.SceneMoviePlayer.SetVideoClipPath( ClipToPlay );

            // Setting the CoverScreenWhileLoading flag so that the player doesn't see before videos hiccup 
            if ( CoverScreenWhileLoading && !SceneManager.instance.SceneMoviePlayer.CoverScreenWhileLoading ) 
            { 
                SceneManager.instance.SceneMoviePlayer.CoverScreenWhileLoading = true;
                coverScreenSet = true;
            }

            // Subscribing before Play ensures that a finish raised during Play still reaches
            // OnVideoEnd.
            SceneManager.instance.SceneMoviePlayer.OnVideoFinished += this.OnVideoEnd;

            SceneManager.instance.SceneMoviePlayer.Play();
        }
        else
        {
            Debug.LogError("No movie player attached to SceneManager!  Playing move " + ClipToPlay + " failed!");
            this.OnActionFinished();
        }
    }

    public override void DrawAction()
    {
        if ( ClipToPlay != null && !String.IsNullOrEmpty(ClipToPlay) ) 
        {
            // Only the clip's file name is shown, without folders or extension.
            GUILayout.Label( "Play movie: " + Path.GetFileNameWithoutExtension( ClipToPlay ) );
            if ( OverridePauseOnLastFrame )
            {
                GUILayout.Label("Setting pause on last frame to " + NewPauseOnLastFrameSetting.ToString());
            }

            if ( OverrideStopMusicFlag )
            {
                GUILayout.Label("Overriding stop music flag!");
            }

            if ( CoverScreenWhileLoading )
            {
                GUILayout.Label("Covering screen while loading!");
            }
        }
        else
        {
            GUILayout.Label("None.");
        }
    }

    void OnVideoEnd()
    {
        SceneManager.instance.SceneMoviePlayer.OnVideoFinished -= this.OnVideoEnd;

        // Flipping the flag a second time restores the value it had before RunAction.
        if ( OverrideStopMusicFlag )
        {
            SceneManager.instance.SceneMoviePlayer._stopMusic = !SceneManager.instance.SceneMoviePlayer._stopMusic;
        }

        if ( coverScreenSet )
        {
            SceneManager.instance.SceneMoviePlayer.CoverScreenWhileLoading = false;
            coverScreenSet = false;
        }

        this.OnActionFinished();
    }
}
