/*
 * Represents one item button in the inventory bar. SetItem fills its icon and quantity, and its
 * name and verbs come from the stored ItemData. Selected and Deselected move the icon between the
 * frame and the selected indicator and flip the flag read by InventoryBar.CurrentlySelectedSlot.
 * Hover and keyboard handlers toggle a HUD highlight and a target marker.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AdventureCore
{
    //This will be the inventory slot
    public class InventorySlot : AbstractInteractable
    {
        [SerializeField] Image _icon;
        [SerializeField] Text _qtyLabel;
        [SerializeField] Image _frame;
        [SerializeField] GameObject selectedIndicator;

        [SerializeField] Image _targetMarker;

        public bool selected { get; set; }


        public void ChangeBackground(Sprite _newBG)
        {
            _frame.sprite = _newBG;
        }

        public ItemData Item
        {
            get
            {
                return _item;
            }
        }

        /// <summary>
        /// The icon is reparented rather than copied, so it shows inside the indicator while the
        /// frame is hidden; Deselected reverses each step.
        /// </summary>
        public void Selected()
        {
            _icon.gameObject.transform.SetParent(selectedIndicator.gameObject.transform);
            selected = true;
            selectedIndicator.SetActive(true);
            _frame.gameObject.SetActive(false);
        }

        public void Deselected()
        {
            _icon.gameObject.transform.SetParent(_frame.gameObject.transform);
            selected = false;
            selectedIndicator.SetActive(false);
            _frame.gameObject.SetActive(true);
        }

        /// <summary>
        /// The target marker starts hidden and appears only through Select during targeting.
        /// </summary>
        void Awake()
        {
            _targetMarker.gameObject.SetActive(false);
        }

        /// <summary>
        /// A slot disabled while highlighted, for example one hidden by
        /// InventoryBar.UpdateInventory, clears its HUD highlight so the highlight does not linger.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (_isHighlighted)
            {
                _isHighlighted = false;
                ClearHUDHighlight();
            }
        }

        ItemData _item;
        /// <summary>
        /// Records whether this slot holds the HUD highlight, so OnDisable clears it only in that
        /// case.
        /// </summary>
        bool _isHighlighted;

        public void SetItem(ItemData item, int quantity)
        {
            _item = item;
            _icon.sprite = item.Icon;
            // A quantity of 1 shows no number, while 0 or 3 show "0" or "3".
            if (quantity == 1)
            {
                _qtyLabel.text = "";
            }
            else
            {
                _qtyLabel.text = quantity.ToString();
            }
        }

        /// <summary>
        /// DisplayName and Verbs read _item directly, so SetItem must run before either is used.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _item.DisplayName;
            }
        }

        public override bool CanActivate
        {
            get { return true; }
        }

        public override Verb[] Verbs
        {
            get
            {
                return _item.Verbs;
            }
        }

        //Interaction functions
        public void Submit()
        {
            Activate();
        }

        public void Cancel()
        {
            GameManager.instance.Hud.ChangeState(HudState.Explore);
        }

        /// <summary>
        /// Keyboard path to the same highlight as OnPointerEnter. Only Deselect hides the target
        /// marker shown here; OnPointerExit does not.
        /// </summary>
        public void Select()
        {
            _isHighlighted = true;
            HUDHighlight();

            // Upon Hitting Cancel Button While Targeting with an Item, we need to ensure that the
            // Item still shows the highlight on hover.
            HudState state = GameManager.instance.Hud.State;
            if (state == HudState.InventoryTarget || state == HudState.Target)
            {
                _targetMarker.gameObject.SetActive(true);
                Debug.Log("Here");
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            _isHighlighted = true;
            HUDHighlight();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            _isHighlighted = false;
            ClearHUDHighlight();
        }

        public void Deselect()
        {
            _isHighlighted = false;
            ClearHUDHighlight();
            _targetMarker.gameObject.SetActive(false);
        }
    }
}
