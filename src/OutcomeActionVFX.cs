/*
 * Triggers visual effects when an outcome runs. It finds a scene object by VFXName, sets the delay
 * on its VFX component and starts that component's Activate coroutine. It can also fire a
 * screen-wide line effect through the HUD. The action reports finished right after starting them,
 * without waiting for the effects to play.
 */
using AdventureCore;
using UnityEngine;


[CreateAssetMenu(fileName = "Action", menuName = "ScriptableObjects/Actions/OutcomeActionVFX", order = 1)]
public class OutcomeActionVFX : OutcomeActionBase
{
    #region Fields

    /// <summary>
    /// Name of VFX object to activate
    /// </summary>
    public string VFXName;

    public float VFXStartDelay;

    [Header("Line VFX")]
    public ConversationLine.LineVFXTypes LineVFXToTrigger = ConversationLine.LineVFXTypes.None;
    #endregion

    #region Properties
    public override string ActionName { get { return "VFX"; } }
    #endregion

    #region Methods
    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionVFX>();
    }

    public override void RunAction()
    {
        if (!string.IsNullOrEmpty(VFXName))
        {
            // Looked up by name on each run; a missing object logs an error, and the rest of the
            // action still runs.
            GameObject obj = GameObject.Find(VFXName);
            if (obj != null)
            {
                VFX vfx = obj.GetComponent<VFX>();
                vfx.SetDelay(VFXStartDelay);
                // The coroutine is started by name on the VFX component, so it runs on that scene
                // object and not on this asset.
                vfx.StartCoroutine("Activate");
            }
            else
            {
                Debug.LogError(VFXName + " could not be found");
            }
        }

        if(LineVFXToTrigger != ConversationLine.LineVFXTypes.None)
        {
            // None is the off value; any other line effect type is passed to the HUD's ScreenVFX.
            GameManager.instance.Hud.ScreenVFX.TriggerLineVFX(LineVFXToTrigger);
        }

        OnActionFinished();
    }

    public override void DrawAction()
    {
        if (!string.IsNullOrEmpty(VFXName))
        {
            GUILayout.Label("Activating " + VFXName + " after " + VFXStartDelay + " seconds");
        }

        if(LineVFXToTrigger != ConversationLine.LineVFXTypes.None)
        {
            GUILayout.Label("Triggering ScreenVFX: " + LineVFXToTrigger.ToString());
        }
    }
    #endregion
}
