/*
 * Offsets a RectTransform's position by a vector chosen by the HUD sprite setting, subscribing in
 * Awake and applying the current setting at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HUDTransformSwapper : MonoBehaviour
    {
        RectTransform rectTrans;
        Vector3 previousAdjustment = Vector3.zero;
        [SerializeField]
        protected Vector3[] transformAdjustments;

        protected virtual void Awake()
        {
            GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
            rectTrans = GetComponent<RectTransform>();
            HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }

        public virtual void HUDChange(int _number)
        {
            // Undoing the last offset before adding the new one keeps offsets from piling up:
            // (0,0,0), then (5,0,0), then (2,0,0) leaves the object 2 units right of its base.
            rectTrans.position -= previousAdjustment;
            rectTrans.position += transformAdjustments[_number];
            previousAdjustment = transformAdjustments[_number];
        }

        private void OnDestroy()
        {
            GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
        }
    }
}
