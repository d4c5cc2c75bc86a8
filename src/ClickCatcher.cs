/*
 * Forwards each pointer click on this object to the Hud found on this object or its parents,
 * through OnClickAway.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace AdventureCore
{
    public class ClickCatcher : MonoBehaviour, IPointerClickHandler
    {
        private Hud _hud;

        public void Awake()
        {
            _hud = GetComponentInParent<Hud>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _hud.OnClickAway();
        }
    }
}
