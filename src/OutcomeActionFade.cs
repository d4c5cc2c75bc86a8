/*
 * An outcome action that asks SceneWrangler to fade with the configured type and duration, and
 * finishes at once without waiting for the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using AdventureCore;

public class OutcomeActionFade : OutcomeActionBase
{
	public FadeType 	TypeOfFade = FadeType.None;
	public float		FadeDuration = 0.0f;

	public override string ActionName
	{
		get { return "Fade"; }
	}

	public override OutcomeActionBase Create()
	{
		return ScriptableObject.CreateInstance<OutcomeActionFade>();
	}

	public override void RunAction()
	{
        SceneWrangler.instance.TriggerFade( this.TypeOfFade, this.FadeDuration );

        this.OnActionFinished();
	}

	public override void DrawAction()
	{
		// Fade type and duration are shown as a single editor label.
		GUILayout.Label( this.TypeOfFade.ToString() + " with duration of " + this.FadeDuration.ToString());
	}
}
