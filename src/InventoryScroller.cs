/*
 * Moves a ScrollRect horizontally on button calls, and jumps to the far end after a one-frame
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{

    public class InventoryScroller : MonoBehaviour
    {
        public ScrollRect scroller;

        public void ScrollLeft()
        {
            // A step of 1 is the full normalized range, where 0 is the left edge and 1 the right.
            scroller.horizontalNormalizedPosition -= 1;
        }

        public void ScrollRigt()
        {
            scroller.horizontalNormalizedPosition += 1;
        }

        public void ScrollAllTheWayRight()
        {
            StartCoroutine(ScrollAll());
        }

        /// <summary>
        /// Delays the scroll until the end of the frame.
        /// </summary>
        IEnumerator ScrollAll()
        {
            yield return new WaitForEndOfFrame();
            // (1, 0) stands for the right edge horizontally and the bottom edge vertically.
            scroller.normalizedPosition = new Vector2(1, 0);

        }
    }

}
