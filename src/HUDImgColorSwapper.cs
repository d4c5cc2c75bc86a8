/*
 * Tints an Image with the colour at the HUD's current sprite setting index, applying it at Start
 * and on each later HUD change, and unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore{
    public class HUDImgColorSwapper : MonoBehaviour
    {
        [SerializeField]
        protected Color[] colors;
        Image image;

        protected virtual void Start()
        {
            GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
            image = GetComponent<Image>();
            HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }

        public virtual void HUDChange(int _number)
        {
            image.color = colors[_number];
        }

        private void OnDestroy()
        {
            GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
        }
    }

}
