/*
 * A hero and party outcome action that applies every configured change in one synchronous pass and
 * finishes at once. Fields left at -1, HeroNum.None, empty or false are skipped, so one asset can
 * combine several changes. Changes apply in a fixed order: unlock, switch, disable, add, remove,
 * floor markers, then switching flags. Because clearing follows setting, enabling both floor
 * marker options leaves no override. Because enabling follows disabling, setting both switching
 * flags ends with switching enabled.
 */
using System;
using UnityEngine;
using AdventureCore;

public class OutcomeActionChangeHero : OutcomeActionBase
{
    /// <summary>
    /// These are hero indices, and any negative value means no change; DrawAction tests only for
    /// -1, so other negatives are labelled but ignored at run time.
    /// </summary>
    public int              UnlockHero = -1;
    public int              DisableHero = -1;
    public int              SwitchHero = -1;
    public bool             DisableSwitching = false;
    public bool             EnableSwitching = false;

    [Header("Adding To Party")]
    public HeroNum          AddHeroToParty = HeroNum.None;
    /// <summary>
    /// This names a scene GameObject whose position becomes the spawn point; if it is empty or not
    /// found, the hero spawns at the world origin.
    /// </summary>
    public string           AddHeroSpawnLocation = null;
    public Facing           AddHeroFacing = Facing.None;

    [Header("Removing From Party")]
    public HeroNum          RemoveHeroFromParty = HeroNum.None;

    [Header("Scaling")]
    public string           FrontFloorMarkerOverride = null;
    public string           RearFloorMarkerOverride = null;
    public bool             ClearFloorMarkerOverride = false;

    /// <summary>
    /// This is used only when SwitchHero is set.
    /// </summary>
    public string           GoToScene = null;

    public override string ActionName
    {
        get { return "ChangeHeroes"; }
    }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionChangeHero>();
    }

    public override void RunAction()
    {
        if ( UnlockHero >= 0 )
        {
            GameManager.instance.UnlockHero( UnlockHero );
        }

        if ( SwitchHero >= 0 )
        {
            if ( String.IsNullOrEmpty(GoToScene) )
            {
                GameManager.instance.ForceSwitchToHero( SwitchHero );
            }
            else
            {
                // With a target scene, the switched-to hero's stored scene is replaced before
                // switching, but only if that hero already records a scene; an empty stored scene
                // stays empty.
                LiveHeroData hero = GameManager.instance._dynamicDataManager.GetHero( SwitchHero );
                if ( !String.IsNullOrEmpty(hero.Scene) ) 
                {
                    hero.Scene = GoToScene;
                }
                GameManager.instance.ForceSwitchToHero( SwitchHero );
            }
        }

        if ( DisableHero >= 0 )
        {
            GameManager.instance.DisableHero( DisableHero );
        }

        if ( AddHeroToParty != HeroNum.None )
        {
            Vector3 spawnPoint = Vector3.zero;
            if ( !String.IsNullOrEmpty(AddHeroSpawnLocation) )
            {
                GameObject addHeroSpawn = GameObject.Find( AddHeroSpawnLocation );
                if ( addHeroSpawn != null )
                {
                    spawnPoint = addHeroSpawn.transform.position;
                }
            }

            GameManager.instance.AddHeroToParty( AddHeroToParty, spawnPoint, AddHeroFacing );
        }

        if ( RemoveHeroFromParty != HeroNum.None )
        {
            GameManager.instance.RemoveHeroFromParty( RemoveHeroFromParty );
        }

        if ( !String.IsNullOrEmpty( FrontFloorMarkerOverride ) && !String.IsNullOrEmpty( RearFloorMarkerOverride ) )
        {
            GameObject front = GameObject.Find( FrontFloorMarkerOverride );
            GameObject rear = GameObject.Find( RearFloorMarkerOverride );
            if ( front != null && rear != null )
            {
                SceneManager.instance.SetOverrideFloorMarkers( front.transform, rear.transform );
            }
        }

        if ( ClearFloorMarkerOverride )
        {
            SceneManager.instance.ClearOverrideFloorMarkers();
        }

        if ( DisableSwitching )
        {
            // Hud is read on each use, so GameManager.instance.Hud must exist whenever either
            // switching flag is set.
            GameManager.instance.Hud.SetHeroSwitchingDisabled( true );
        }

        if ( EnableSwitching )
        {
            GameManager.instance.Hud.SetHeroSwitchingDisabled( false );
        }

        this.OnActionFinished();
    }

    public override void DrawAction()
    {
        if ( !String.IsNullOrEmpty( GoToScene ) )
        {
            GUILayout.Label( "Transition to new scene: " + GoToScene );
        }

        // Hero-related texts are joined into a single label, which appears after the floor marker
        // labels.
        string txt = "";
        if ( UnlockHero != -1 )
        {
            txt = "Unlock hero " + UnlockHero;
        }

        if ( DisableHero != -1 )
        {
            txt = txt + " Disable hero " + DisableHero;
        }

        if ( SwitchHero != -1 )
        {
            txt = txt + " Switch to hero " + SwitchHero;
        }

        if ( AddHeroToParty != HeroNum.None )
        {
            txt = txt + "Add " + AddHeroToParty.ToString() + " to party.";
        }

        if ( RemoveHeroFromParty != HeroNum.None )
        {
            txt = txt + "Remove " + RemoveHeroFromParty.ToString() + " from party.";
        }

        if ( !String.IsNullOrEmpty( FrontFloorMarkerOverride ) && !String.IsNullOrEmpty( RearFloorMarkerOverride ))
        {
            GUILayout.Label( "Overriding Floor Markers" );
        }

        if ( ClearFloorMarkerOverride )
        {
            GUILayout.Label( "Clearing Floor Marker Override." );
        }

        if ( !String.IsNullOrEmpty( txt ) )
        {
            GUILayout.Label( txt );
        }

        if ( DisableSwitching )
        {
            GUILayout.Label( "Disable hero switching." );
        }

        if ( EnableSwitching )
        {
            GUILayout.Label( "Enable hero switching." );
        }
    }
}
