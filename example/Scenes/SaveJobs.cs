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
            Kit.Hotspot(Kit.Point("Checkpoint Stone", environment, -8f, 2f), true, Kit.Verb("Use", Checkpoint("Set Checkpoint", "CreateCheckpointSave")));
            Kit.Hotspot(Kit.Point("Rewind Stone", environment, -7f, 2f), true, Kit.Verb("Use", Checkpoint("Rewind To Checkpoint", "LoadCheckpointSave")));
            Kit.Hotspot(Kit.Point("Forget Stone", environment, -6f, 2f), true, Kit.Verb("Use", Checkpoint("Clear Checkpoint", "ClearCheckpointSave")));
        }

        static OutcomeCanvas Checkpoint(string name, string flag)
        {
            return Kit.OutcomeCanvas(name, false, Kit.OutcomeNode(name, 0f, null, Kit.Asset<OutcomeActionUtility>("Utility", flag, true)));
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
