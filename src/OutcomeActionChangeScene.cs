/*
 * A scene transition outcome action. With Fade set, it disables the pause menu and asks
 * SceneWrangler to fade out; the fade callback optionally restores HUD and cursor, then has
 * SceneWrangler change scene. Without a fade, it changes scene through GameManager at once. In
 * both paths completion is flagged just after the scene change call, and an empty GoToScene simply
 * finishes.
 */
using System;
using UnityEngine;
using AdventureCore;

public class OutcomeActionChangeScene : OutcomeActionBase
{
    public bool     OverrideNewSceneFadeIn = false;
    public bool     Fade = true;
    public bool     ForceSceneChange = false;
    public string   GoToScene = null;
    public bool     ShowHUDAfterFade = true;

    public override string ActionName
    {
        get { return "ChangeScene"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionChangeScene>();
    }

    public override void RunAction()
    {
        if ( !String.IsNullOrEmpty( GoToScene ) )
        {
            // This is copied before either path, so SceneWrangler holds the flag when the change
            // starts.
            SceneWrangler.instance.OverrideNewSceneFadeIn = OverrideNewSceneFadeIn;

            if ( this.Fade )
            {
                // The pause menu stays disabled here, and nothing in this action turns it back on.
                GameManager.instance.Hud.disablePauseMenu = true;
                SceneWrangler.instance.Fade( FadeType.FadeOut, OnFadeOutComplete );
            }
            else
            {
                GameManager.instance.ChangeScene( GoToScene, ForceSceneChange );
                // The finished flag is set as soon as ChangeScene returns.
                this.OnActionFinished();
            }
        }
        else
        {
            this.OnActionFinished();
        }
    }

    public void OnFadeOutComplete()
    {
        // Setting up these flag on whatever behind the scenes thing that needs doing
        // because when a new scene object with HUD is created and it checks if 
        // its showing HUD it'll be the opposite of what it's supposed to be
        if ( ShowHUDAfterFade )
        {
            GameManager.instance.Hud.ShowHUD();
            AdventureCore.Cursor.instance.visible = true;
        }

        SceneWrangler.instance.ChangeScene( GoToScene, ForceSceneChange );
        this.OnActionFinished();
    }

    public override void DrawAction()
    {
        if ( !String.IsNullOrEmpty( GoToScene ) )
        {
            string txt = "";
            if ( this.ForceSceneChange )
            {
                txt += "Force ";
            }

            txt = txt + "Transition to new scene: " + GoToScene;

            if ( this.Fade )
            {
                txt += " with fade";
            }
            GUILayout.Label( txt );
        }

        if ( OverrideNewSceneFadeIn )
        {
            GUILayout.Label( "Overriding new scene fade in!" );
        }
    }
}
