/*
 * Sets an Image's color from a counter: on Start and on each enable it reads the counter's value
 * from the game manager's counter manager and uses it as an index into _colorsToSwap.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore {

    public class CounterColorSwapper : MonoBehaviour {
        public Image _targetImage;
        public Color[] _colorsToSwap;
        public CounterData _counter;

        void Start() {
            UpdateColors();
        }

        void OnEnable() {
            UpdateColors();
        }

        private void UpdateColors() {
            if (_counter == null) {
                return;
            }

            int counterState = GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(_counter);

            ChangeStateTo(counterState);
        }

        void ChangeStateTo(int newVal) {
            // Values at or beyond the array length leave the current color as it is.
            if (newVal < _colorsToSwap.Length) {
                _targetImage.color = _colorsToSwap[newVal];
            }
        }
    }
}
