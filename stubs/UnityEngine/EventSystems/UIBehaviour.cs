// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour, the base of the UI components (the engine is not available here).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        // Called by RectTransform when its size changes.
        protected internal virtual void OnRectTransformDimensionsChange()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
