/*
 * Runs scripted movement for an outcome. It sets hero facing and locks or unlocks follower
 * movement and facing. It can pause hero actions, then starts every MovementAction. If a
 * non-teleport hero walk is among them, it subscribes OnHeroMoveFinished to the hero's
 * PolyNavAgent reached and invalid events and finishes only when that callback fires; otherwise it
 * finishes at the end of RunAction. _waitingForMoveCallback links the two paths and keeps the
 * subscription to one per run.
 */
using System;
using UnityEngine;
using NodeEditorFramework;
using AdventureCore;
using NodeEditorFramework.Utilities;

public class OutcomeActionMovement : OutcomeActionBase
{
    /// <summary>
    /// Values of zero or below mean no pause.
    /// </summary>
    public float PausePlayerActionsSec;

    /// <summary>
    /// When set, the click catcher is switched on for each non-teleport hero move and switched off
    /// again in OnHeroMoveFinished.
    /// </summary>
    public bool ActivateClickCatcherForMove = false;
    public bool LockFollowerMovement = false;
    public bool UnlockFollowerMovement = false;
    public bool LockFollowerFacing = false;
    public bool UnlockFollowerFacing = false;
    public Facing HeroFacingDir = Facing.None;
    public Facing FollowerFacingDir = Facing.None;
    public MovementAction[] MovementActions;

    /// <summary>
    /// True between subscribing to the agent events and the callback that ends the action.
    /// </summary>
    private bool _waitingForMoveCallback = false;

    public override string ActionName { get { return "Movement"; } }

	public override OutcomeActionBase Create ()
	{
        return ScriptableObject.CreateInstance<OutcomeActionMovement>();
    }

    public override void RunAction ()
	{
        // Reset at the start of every run so a flag left over from an earlier run cannot suppress
        // completion.
        _waitingForMoveCallback = false;
        Hero hero = SceneManager.instance.CurrentHero;

        // Update hero facing dir, if needed
        if (HeroFacingDir != Facing.None)
        {
            // Facing is applied up front and, when a walk is awaited, applied again in
            // OnHeroMoveFinished after the walk ends.
            hero.SwitchFacing(HeroFacingDir);
        }

        Hero follower = SceneManager.instance.CurrentParty.GetAnyFollower();
        // Follower settings apply only when the party has a follower; because of the else-if
        // chains, a lock wins when both lock and unlock are ticked.
        if (follower != null)
        {
            // Update follower movement
            if (LockFollowerMovement)
            {
                SceneManager.instance.CurrentParty.LockFollowerMovement (Vector3.zero);
            }
            else if (UnlockFollowerMovement)
            {
                SceneManager.instance.CurrentParty.UnlockFollowerMovement ();
            }

            // Update follower facing
            if (LockFollowerFacing)
            {
                SceneManager.instance.CurrentParty.GetAnyFollower ().LockFollowerFacing ();
            }
            else if (UnlockFollowerFacing)
            {
                SceneManager.instance.CurrentParty.GetAnyFollower ().UnlockFollowerFacing ();
            }
            if (FollowerFacingDir != Facing.None)
            {
                SceneManager.instance.CurrentParty.GetAnyFollower().SwitchFacing(FollowerFacingDir);
            }
        }

        // Stop gameplay for a bit
        if (PausePlayerActionsSec > 0.0f)
        {
            GameManager.instance.PauseAllHeroeActions(PausePlayerActionsSec);
        }

        // Loop through hero actions and perform them
        if (MovementActions != null && MovementActions.Length > 0)
        {
            for (int i = 0; i < MovementActions.Length; i++)
            {
                // If we do a Hero walk action, we need to catch the callback
                if (MovementActions[i]._heroWalkToPosition != null ||
                    MovementActions[i].Object == "Hero")
                {
                    // This branch treats the action as a hero move when it has a walk position or
                    // its Object is exactly "Hero"; any pending verb is cleared before the move
                    // starts.
                    SceneManager.instance.ClearPendingVerb();

                    // Only the first non-teleport hero move subscribes, so two walks still give
                    // one subscription and one completion; teleport-only hero moves never
                    // subscribe and the action finishes at the end of RunAction.
                    if (!MovementActions[i].TeleportMove && !_waitingForMoveCallback)
                    {
                        hero.PolyNavAgent.OnDestinationReached += OnHeroMoveFinished;
                        hero.PolyNavAgent.OnDestinationInvalid += OnHeroMoveFinished;
                        _waitingForMoveCallback = true;
                    }
                    if (ActivateClickCatcherForMove && !MovementActions[i].TeleportMove)
                    {
                        GameManager.instance.Hud.SetClickCatcherActive(true);
                    }
                }
                // Every action is started here, including non-hero ones, which are never waited
                // on.
                MovementActions[i].StartMovementAction();
            }
        }

        // No walk callback is pending, so the action completes now instead of in
        // OnHeroMoveFinished.
        if (_waitingForMoveCallback == false)
        {
            OnActionFinished();
        }
    }

	public override void DrawAction ()
	{
        // DrawAction uses the same hero-move test as RunAction to choose its label.
        if (MovementActions == null)
        {
            GUILayout.Label ("No movement actions.");
        }
        else
        {
            for (int i = 0; i < MovementActions.Length; i++)
            {
                // If we do a Hero walk action, we need to catch the callback
                if( MovementActions[i]._heroWalkToPosition != null ||
                    MovementActions[i].Object == "Hero")
                {
                    GUILayout.Label ("Hero movement action.");
                }
                else
                {
                    GUILayout.Label ("Movment action: " + MovementActions[i].Object + " to " + MovementActions[i].Target + ".");
                }
            }
        }

        if (PausePlayerActionsSec > 0.0f)
        {
            GUILayout.Label("Play actions paused for " + PausePlayerActionsSec + " seconds.");
        }

        if (HeroFacingDir != Facing.None)
        {
            GUILayout.Label ("Hero facing set to " + HeroFacingDir.ToString () + ".");
        }

        if (FollowerFacingDir != Facing.None)
        {
            GUILayout.Label ("Follower facing set to " + FollowerFacingDir.ToString () + ".");
        }

        if (LockFollowerMovement)
        {
            GUILayout.Label ("Locking follower movement!");
        }

        if (UnlockFollowerMovement)
        {
            GUILayout.Label ("Unlocking follower movement!");
        }

        if (LockFollowerFacing)
        {
            GUILayout.Label ("Locking follower facing!");
        }

        if (UnlockFollowerFacing)
        {
            GUILayout.Label ("Unlocking follower facing!");
        }
    }

    // Callback handling
    private void OnHeroMoveFinished()
    {
        // Both handlers are removed on the first event, so the action finishes once per
        // subscription and later arrivals do not finish it again.
        Hero hero = SceneManager.instance.CurrentHero;
        hero.PolyNavAgent.OnDestinationReached -= OnHeroMoveFinished;
        hero.PolyNavAgent.OnDestinationInvalid -= OnHeroMoveFinished;

        // Disable click catcher
        if (ActivateClickCatcherForMove)
        {
            // Turned off whenever the flag is set, matching the enable done for each non-teleport
            // hero move.
            GameManager.instance.Hud.SetClickCatcherActive(false);
        }

        // Update hero facing, if needed
        if (HeroFacingDir != Facing.None)
        {
            hero.SwitchFacing(HeroFacingDir);
        }

        // For runs that wait on a walk, this is where the action completes.
        OnActionFinished();
    }
}
