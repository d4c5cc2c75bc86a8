/*
 * Switches this sprite's sorting order between two values, depending on whether the current hero
 * is above or below a fixed Y coordinate.
 */
using UnityEngine;

namespace AdventureCore {
    public class SpriteOrderSwap : MonoBehaviour {
        GameObject heroObject;

        [SerializeField]
        float swapPoint;

        SpriteRenderer _renderer;

        /// <summary>
        /// Tracks the side last applied, so Update writes sortingOrder only when the hero crosses
        /// swapPoint.
        /// </summary>
        bool upper;

        [SerializeField]
        int lowerValue, upperValue;

        void Start () {
            // The hero is captured once here, and Update keeps following that same object.
            heroObject = SceneManager.instance.CurrentHero.gameObject;
            _renderer = GetComponent<SpriteRenderer> ();

            // A hero exactly at swapPoint counts as below and gets lowerValue. Example: with
            // swapPoint 2, a hero at y 3 gets upperValue.
            if (heroObject.transform.position.y > swapPoint)
            {
                _renderer.sortingOrder = upperValue;
                upper = true;
            }
            else
            {
                _renderer.sortingOrder = lowerValue;
                upper = false;
            }
        }
        // Update is called once per frame
        void Update () {
            if (heroObject.transform.position.y > swapPoint) {
                if (!upper) {
                    _renderer.sortingOrder = upperValue;
                    upper = true;
                }
            } else {
                if (upper) {
                    _renderer.sortingOrder = lowerValue;
                    upper = false;
                }
            }
        }
    }
}
