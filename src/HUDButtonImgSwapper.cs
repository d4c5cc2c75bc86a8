/*
 * Extends the image swapper for Buttons: after the base sets the image sprite, the highlighted and
 * pressed states take HighlightSprite at the same index and the disabled state takes the base
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HUDButtonImgSwapper : HUDImageSwapper
    {
        [SerializeField]
        private Sprite[] HighlightSprite;
        private Button button;
        private SpriteState stateSwap;
        protected override void Start()
        {
            // Set before base.Start, because base.Start calls this override's HUDChange, which
            // reads button.
            button = GetComponent<Button>();
            base.Start();
        }

        public override void HUDChange(int _number)
        {
            base.HUDChange(_number);
            stateSwap = button.spriteState;
            stateSwap.highlightedSprite = HighlightSprite[_number];
            stateSwap.pressedSprite = HighlightSprite[_number];
            stateSwap.disabledSprite = sprites[_number];
            button.spriteState = stateSwap;
        }
    }

}
