// Saving content (C4): the first scene's checkpoint stones (OutcomeActionUtility), and the Submit event of the start menu's save entries.
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace AdventureHost
{
    public static partial class Scenes
    {
        static void BuildSaveContent(Transform environment)
        {
            OutcomeHotspot("Checkpoint Stone", environment, Checkpoint("Set Checkpoint", "CreateCheckpointSave"), new Vector3(-8f, 2f, 0f));
            OutcomeHotspot("Rewind Stone", environment, Checkpoint("Rewind To Checkpoint", "LoadCheckpointSave"), new Vector3(-7f, 2f, 0f));
            OutcomeHotspot("Forget Stone", environment, Checkpoint("Clear Checkpoint", "ClearCheckpointSave"), new Vector3(-6f, 2f, 0f));
        }

        static OutcomeCanvas Checkpoint(string name, string flag)
        {
            return OutcomeData.Canvas(name, OutcomeData.Node(name, Kit.Asset<OutcomeActionUtility>("Utility", flag, true)));
        }
    }

    // Unity's EventTrigger entry for Submit as the input module fires it: Return while this object is selected.
    public class SubmitTrigger : MonoBehaviour
    {
        public UnityEvent Submit = new UnityEvent();

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                Submit.Invoke();
            }
        }
    }
}
