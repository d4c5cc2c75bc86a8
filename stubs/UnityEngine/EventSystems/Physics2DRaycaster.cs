// Stand-in for Unity's UnityEngine.EventSystems.Physics2DRaycaster (the engine is not available here): while one is
// enabled, the EventSystem stand-in lets pointer events reach objects outside the UI.
namespace UnityEngine.EventSystems
{
    public class Physics2DRaycaster : UIBehaviour
    {
    }
}
