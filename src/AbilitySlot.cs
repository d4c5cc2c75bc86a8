/*
 * Holds one ability for the ability bar. AssignValue and ClearValue set the underlying
 * AbilityData, its icon and the Animator's Assigned flag, and AbilityBar fills the first slots and
 * clears the rest. Hover highlighting (Select, Deselect, pointer enter and exit) is kept apart
 * from the selected state set by Selected and Deselected, which AbilityBar.GetActiveSlot reads
 * through IsSelected. Submit activates the slot through the base interactable, and Cancel returns
 * the HUD to its Explore state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
    // An individual slot within the ability bar

    public class AbilitySlot : AbstractInteractable
    {
        [SerializeField] private Image _icon;                   // Icon
        [SerializeField] private GameObject selectedIndicator;  // Reference to selected indicator

        private AbilityData _ability;                           // Reference to underlying Ability
        private bool _selected;                                 // Whether or not this slot is selected

        public AbilityData Ability { get { return _ability; } }
        public bool IsAssigned { get { return _ability != null; } }
        public bool IsSelected { get { return _selected; } }

        public override string DisplayName { get { return _ability != null ? _ability.DisplayName : ""; } }
        public override bool CanActivate { get { return _ability != null; } }

        public override Verb[] Verbs { get { return _ability != null ? _ability.Verbs : null; } }

        // Assign value to slot
        public void AssignValue(AbilityData ability)
        {
            // Reassigning the same ability returns early, so the icon and the Animator are left
            // untouched.
            if (_ability == ability)
            {
                return;
            }
            _ability = ability;
            _icon.sprite = ability.Icon;
            _icon.enabled = true;
            // The Animator is only driven while the slot is active in the hierarchy. An inactive
            // slot still gets its ability and icon, but its Assigned parameter is left as it was.
            if (gameObject.activeInHierarchy)
            {
                GetComponent<Animator>().SetBool("Assigned", true);
            }
        }

        // Clear represented ability from slot
        public void ClearValue()
        {
            _ability = null;
            _icon.sprite = null;
            _icon.enabled = false;
            if (gameObject.activeInHierarchy)
            {
                GetComponent<Animator>().SetBool("Assigned", false);
            }
        }

        public void Submit()
        {
            Activate();
        }

        public void Cancel()
        {
            GameManager.instance.Hud.ChangeState(HudState.Explore);
        }

        public void Select()
        {
            HUDHighlight();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            HUDHighlight();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            ClearHUDHighlight();
        }

        public void Deselect()
        {
            ClearHUDHighlight();
        }

        public void Selected()
        {
            _selected = true;
            selectedIndicator.SetActive(true);
        }

        public void Deselected()
        {
            _selected = false;
            selectedIndicator.SetActive(false);
        }
    }
}
