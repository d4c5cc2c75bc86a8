/*
 * Ends the current zoom, starts a zoom to a target, or shows a popup zoom when an outcome runs.
 * Unlike the other actions here, it can finish later. When a target zoom starts while no house
 * zoom is active, OnActionFinished is handed to SceneManager.ZoomToTarget as the callback instead
 * of being called at the end of RunAction.
 */
using AdventureCore;
using UnityEngine;


[CreateAssetMenu(fileName = "Action", menuName = "ScriptableObjects/Actions/OutcomeActionZoom", order = 1)]
public class OutcomeActionZoom : OutcomeActionBase
{
    #region Fields
    public bool EndActiveZoom;
    public ZoomTarget ZoomTarget;
    public string ZoomTargetName;
    public PopupZoomTarget PopupZoom;
    #endregion

    #region Properties
    public override string ActionName { get { return "Zoom"; } }
    #endregion

    #region Methods
    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionZoom>();
    }

    public override void RunAction()
    {
        // Only one kind of zoom is ended: a house zoom takes priority, and a trial zoom is ended
        // only when no house zoom is active.
        if (EndActiveZoom)
        {
            // House zoom
            if (SceneManager.instance.isZoomed)
            {
                GameManager.instance.ZoomBack();
            }
            // Trial zoom
            else if (SceneManager.instance.TrialManager != null
                && SceneManager.instance.TrialManager.IsZoomed)
            {
                SceneManager.instance.TrialManager.EndTrialZoom();
            }
        }

        // Find zoom target if we don't have it
        if (ZoomTarget == null
            && !string.IsNullOrEmpty(ZoomTargetName))
        {
            // The found component is stored in the ZoomTarget field, so later runs reuse it and
            // skip the search while it stays assigned.
            GameObject obj = GameObject.Find(ZoomTargetName);
            if (obj != null)
            {
                // The true argument includes inactive children, and the target is then activated.
                ZoomTarget = obj.GetComponentInChildren<ZoomTarget>(true);
                ZoomTarget.gameObject.SetActive(true);
            }
        }

        // Zoom to; a zoom that starts finishes the action when it ends
        bool zoomStarts = ZoomTarget != null && !SceneManager.instance.isZoomed;
        // zoomStarts is captured before ZoomToTarget runs, so it reflects whether a house zoom was
        // already active beforehand.
        if (ZoomTarget != null)
        {
            SceneManager.instance.ZoomToTarget(ZoomTarget, OnActionFinished);
        }

        // Popup zoom
        if (PopupZoom != null)
        {
            // Show target zoom part
            PopupZoom.ShowPopupZoom();
        }
        if (!zoomStarts)
        {
            OnActionFinished();
        }
    }

    public override void DrawAction()
    {
        if (EndActiveZoom)
        {
            GUILayout.Label("End Active Zoom");
        }
        if (!string.IsNullOrEmpty(ZoomTargetName))
        {
            GUILayout.Label("Zoom to " + ZoomTargetName);
        }
        if (ZoomTarget != null)
        {
            GUILayout.Label("Zoom to " + ZoomTarget.name);
        }
        if (PopupZoom != null)
        {
            GUILayout.Label("Show popup zoom " + PopupZoom.name);
        }
    }
    #endregion
}
