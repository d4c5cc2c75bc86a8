/*
 * Replaces a Button's whole ColorBlock with the entry at the HUD's sprite setting index, once at
 * Start and again on every HUD change until the component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HUDButtonColorSwapper : MonoBehaviour
    {
        [SerializeField]
        private ColorBlock[] buttonColors;

        private Button button;

        // Use this for initialization
        protected void Start()
        {
            button = GetComponent<Button>();
            GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
            HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }

        /// <summary>
        /// buttonColors needs an entry for every setting value the HUD can report.
        /// </summary>
        public void HUDChange(int _number)
        {
            button.colors = buttonColors[_number];
        }

        private void OnDestroy()
        {
            GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
        }
    }

}
