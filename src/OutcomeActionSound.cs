/*
 * Plays and stops sounds through the game manager: an AudioSource to play or stop, a world clip to
 * play or stop, a sound-end hookup, a cancel and a targeted sound. A static flag shared by all
 * instances blocks world sounds. While it is set, local play, world play and stop, and the
 * sound-end hookup are skipped, but local stop, cancel and the target sound still run. The Block
 * and Enable flags update it after this action's own sounds.
 */
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using AdventureCore;

public class OutcomeActionSound : OutcomeActionBase
{

    public AudioSource LocalSoundPlay;
    public AudioSource LocalSoundStop;
    public AudioClip WorldSoundPlay;
    public AudioClip WorldSoundStop;
    public OnSoundEnd OnWorldSoundEnd;
    public OnSoundEnd OnSoundEndCancel;
    public TargetId TargetSoundPlayer;
    public bool BlockWorldSounds = false;
    public bool EnableWorldSounds = false;
    /// <summary>
    /// Static, so a block set by one action stays in force for every other sound action until an
    /// action with EnableWorldSounds runs.
    /// </summary>
    private static bool _stopWorldSounds = false;

    public override string ActionName { get { return "Sound"; } }

	public override OutcomeActionBase Create ()
	{
        return ScriptableObject.CreateInstance<OutcomeActionSound>();
    }

    public override void RunAction ()
	{
        // Local play is gated by the world-sound block too, while the local stop on the next line
        // is not.
        if (!_stopWorldSounds)
        {
            GameManager.instance.PlayLocalSound(LocalSoundPlay);
        }
        GameManager.instance.StopLocalSound(LocalSoundStop);
        if (!_stopWorldSounds)
        {
            GameManager.instance.PlayWorldSound(WorldSoundPlay);
            GameManager.instance.StopWorldSound(WorldSoundStop);
        }

        if (OnWorldSoundEnd != null && !_stopWorldSounds)
        {
            OnWorldSoundEnd.DoSomethingWhenSoundIsOver(WorldSoundPlay);
        }

        if (OnSoundEndCancel != null)
        {
            OnSoundEndCancel.Cancel();
        }

        GameManager.instance.PlayTargetSound(TargetSoundPlayer);

        // Set after this action's own sounds have been handled, so the block takes effect from the
        // next sound action onward.
        if (BlockWorldSounds)
        {
            _stopWorldSounds = true;
        }

        // Applied after the block, so ticking both flags leaves world sounds enabled.
        if (EnableWorldSounds)
        {
            _stopWorldSounds = false;
        }

        OnActionFinished();
    }

	public override void DrawAction ()
    {
        // Unity object truthiness: unassigned or destroyed references get no label.
        if (LocalSoundPlay)
        {
            GUILayout.Label ("Play local sound " + LocalSoundPlay.name);
        }
        if (LocalSoundStop)
        {
            GUILayout.Label ("Stop local sound " + LocalSoundStop.name);
        }
        if (WorldSoundPlay)
        {
            GUILayout.Label ("Play world sound " + WorldSoundPlay.name);
        }
        if (WorldSoundStop)
        {
            GUILayout.Label ("Stop world sound " + WorldSoundStop.name);
        }
        if (OnWorldSoundEnd != null || OnSoundEndCancel != null)
        {
            GUILayout.Label ("Has event on sound end.");
        }
        if (BlockWorldSounds)
        {
            GUILayout.Label ("World sounds blocked!");
        }
        if (EnableWorldSounds)
        {
            GUILayout.Label ("World sounds enabled!");
        }
    }
}
