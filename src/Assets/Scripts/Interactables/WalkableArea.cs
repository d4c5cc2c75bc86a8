using UnityEngine;
using UnityEngine.EventSystems;

namespace AdventureCore
{
    // The walkable floor of a scene: hovering shows the walk cursor, a click walks the party to the pointer
    public class WalkableArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (SceneManager.instance != null)
            {
                SceneManager.instance.ShowWalkable(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (SceneManager.instance != null)
            {
                SceneManager.instance.ShowWalkable(false);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (SceneManager.instance != null && SceneManager.instance.CurrentHero != null)
            {
                SceneManager.instance.CurrentParty.WalkToPointer();
            }
        }
    }
}
