/*
 * Mirrors the HUD's current sprite setting into an integer Animator parameter named by
 * variableName. It applies the setting on start, on each re-enable and whenever the HUD reports a
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HUDAnimSwap : MonoBehaviour
    {
        private Animator _animator;

        [SerializeField]
        private string variableName;


        // Use this for initialization
        void Start()
        {
            _animator = GetComponent<Animator>();
            GameManager.instance.Hud.SubscribeHUDChange(HUDChange);
            HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);


        }

        public void HUDChange(int _number)
        {
            _animator.SetInteger(variableName, _number);
        }

        /// <summary>
        /// OnEnable can run before Start on first activation, so the Animator is fetched here as
        /// well.
        /// </summary>
        private void OnEnable()
        {
            if(_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }

        private void OnDestroy()
        {
            GameManager.instance.Hud.UnsubscribeHUDChange(HUDChange);
        }
    }

}
