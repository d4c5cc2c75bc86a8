/*
 * Shows the visible verbs of one interactable as buttons, one per distinct verb name, and runs the
 * chosen verb through SceneManager. SetVerbs records, for each used button, the index of its verb
 * in the interactable's Verbs array. OnMenuButtonClicked looks that index up again, so both calls
 * must see the same array order. CalculatedHeight gives the height the vertical layout needs for
 * the current verb count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    // ButtonMenu that displays and invokes verbs
    // Maintains a map between verb menu buttons and the verbs they activate
    public class VerbMenu : ButtonMenu
    {
        [SerializeField] private Text[] _labels;            // Labels
        /// <summary>
        /// Maps each button index to a verb index in the interactable's Verbs array. It is created
        /// on the first SetVerbs call with one entry per button.
        /// </summary>
        private int[] _verbIndeces;
        private AbstractInteractable _interactable;         // Item whose verbs are displayed
        private int _visibleVerbs;                          // Number of verbs that are currently visible

        private float _buttonHeight;
        private int _vPadding;
        private float _spacing;

        public bool HasVerbs { get { return _visibleVerbs > 0; } }
        public int VerbCount { get { return _visibleVerbs; } }
        public int CalculatedHeight {
            
            get
            {
                if(_buttonHeight == 0)
                {
                    InitSizes();
                }
                // Example: 3 verbs, button height 30, spacing 5 and padding 10 give 90 + 10 + 10 =
                // 110. With no verbs the result is the padding minus one spacing.
                return Mathf.RoundToInt(_visibleVerbs * _buttonHeight + (_visibleVerbs - 1) * _spacing + _vPadding);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if(_buttonHeight == 0)
            {
                InitSizes();
            }
        }

        private void InitSizes()
        {
            // Sizes come from the first button's LayoutElement and the menu's VerticalLayoutGroup,
            // so every button is taken to share the first one's preferred height.
            LayoutElement buttonLayout = _buttons[0].GetComponent<LayoutElement>();
            _buttonHeight = buttonLayout.preferredHeight;
            VerticalLayoutGroup verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            RectOffset padding = verticalLayoutGroup.padding;
            _vPadding = padding.top + padding.bottom;
            _spacing = verticalLayoutGroup.spacing;
        }


        /// <summary>
        /// A scratch set used only within SetVerbs to skip a verb whose name already has a button.
        /// It is emptied at the end of each call.
        /// </summary>
        private HashSet<string> _verbNames = new HashSet<string>();
        public void Clear()
        {
            if (_interactable != null)
            {
                _interactable = null;
                foreach (Button btn in _buttons)
                {
                    btn.gameObject.SetActive(false);
                }
                _visibleVerbs = 0;
            }
        }
        public void SetVerbs(AbstractInteractable interactable)
        {
            if(_verbIndeces == null)
            {
                _verbIndeces = new int[_buttons.Length];
            }

            _interactable = interactable;

            Verb[] verbs = interactable.Verbs;

            _visibleVerbs = 0;
            for (int i = 0; i < verbs.Length; ++i)
            {
                string verbName = verbs[i].Name;
                if (verbs[i].IsVisible && !_verbNames.Contains(verbName))
                {
                    _verbNames.Add(verbName);
                    // Visible distinct verbs must not outnumber the buttons and labels, since both
                    // are indexed by the running count.
                    _labels[_visibleVerbs].text = verbName;
                    _buttons[_visibleVerbs].gameObject.SetActive(true);     // Activate button
                    _verbIndeces[_visibleVerbs] = i;
                    ++_visibleVerbs;
                }
            }
            for (int i = _visibleVerbs; i < _buttons.Length; ++i)
            {
                _buttons[i].gameObject.SetActive(false);                    // Deactivate remaining buttons
            }
            _verbNames.Clear();
        }

        public void OnMenuButtonClicked(int index)
        {
            Verb[] verbs = _interactable.Verbs;
            int verbIndex = _verbIndeces[index];
            SceneManager.instance.DoVerb(_interactable, verbs[verbIndex]);
            Clear();
        }

        public void Cancel()
        {
            GameManager.instance.Hud.ChangeState(HudState.Explore);
        }
    }
}
