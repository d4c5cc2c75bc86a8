/*
 * Recolours a Scrollbar to match the HUD sprite setting, taking four state colours from the chosen
 * ColorBlock entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HUDScrollColorSwapper : MonoBehaviour
    {
        [SerializeField]
        protected ColorBlock[] colors;

        Scrollbar scrollbar;
        ColorBlock colorBlockTemp;

        protected virtual void Start()
        {
            GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
            scrollbar = GetComponent<Scrollbar>();
            HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }

        public virtual void HUDChange(int _number)
        {
            // Out-of-range settings are ignored and the current colours stay; with two entries,
            // setting 2 changes nothing.
            if (_number >= 0 && _number < colors.Length)
            {
                // ColorBlock is a struct, so the scrollbar's block is copied, edited and assigned
                // back. Fields other than the four colours, such as colorMultiplier and
                // fadeDuration, keep the scrollbar's own values.
                colorBlockTemp = scrollbar.colors;
                colorBlockTemp.disabledColor = colors[_number].disabledColor;
                colorBlockTemp.highlightedColor = colors[_number].highlightedColor;
                colorBlockTemp.normalColor = colors[_number].normalColor;
                colorBlockTemp.pressedColor = colors[_number].pressedColor;
                scrollbar.colors = colorBlockTemp;
            }
        }

        private void OnDestroy()
        {
            GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
        }
    }
}
