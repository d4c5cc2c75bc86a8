/*
 * Switches from the main camera to a shared closeup camera framed on this object, and registers
 * itself with the trial manager while enabled. DoTrialZoom swaps the optional hide and show
 * objects, centres the closeup camera here and sizes it from two extent markers. EndTrialZoom
 * re-enables the main camera and deactivates the closeup one, but does not revert the hidden or
 * shown objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {
    public class TrialZoom : MonoBehaviour {
        //which part of the trial we be zooming in on
        public enum TrialZoomTargets {None, Witness, Defense, Prosecution, Judge, Gallery};
        public TrialZoomTargets Target = TrialZoomTargets.None;

    	public GameObject ObjectToHide;
    	public GameObject ObjectToShow;
    	public Transform TopExtent;
    	public Transform BottomExtent;

        public List<ConversationSpeaker.SpeakerIdTypes> AssignedSpeakers = new List<ConversationSpeaker.SpeakerIdTypes>();

    	public void DoTrialZoom() {
    		ZoomCamera closeupCamera = GameManager.instance.CloseupCamera;

            if (ObjectToHide != null)
                ObjectToHide.SetActive (false);
            
            if (ObjectToShow != null)
                ObjectToShow.SetActive(true);

            // The camera takes this object's X and Y and is placed at Z -50.
            closeupCamera.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, -50f);
    		// Orthographic size is half the visible height, so the view spans from BottomExtent to
    		// TopExtent. Example: extents at Y 8 and 2 give a size of 3.
    		closeupCamera.TargetCamera.orthographicSize = (TopExtent.position.y - BottomExtent.position.y)/2;

    		GameManager.instance.MainCamera.enabled = false;
    		closeupCamera.gameObject.SetActive (true);
    	}

    	public void EndTrialZoom () {
    		// Each reference is null-checked before use, so the call skips whatever is missing.
    		if (GameManager.instance != null) {
    			if (GameManager.instance.MainCamera != null)
    				GameManager.instance.MainCamera.enabled = true;
    			if (GameManager.instance.CloseupCamera != null)
    				GameManager.instance.CloseupCamera.gameObject.SetActive (false);
    		}
    	}

        private void OnEnable()
        {
            SceneManager.instance.TrialManager.RegisterTrialZoom(this);
        }
        private void OnDisable()
        {
            // Unregistering is guarded the same way, unlike the registration in OnEnable.
            if (SceneManager.instance != null && SceneManager.instance.TrialManager != null)
                SceneManager.instance.TrialManager.UnregisterTrialZoom(this);
        }
    }
}
