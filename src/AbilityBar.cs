using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    // A container for ability icons (AbilitySlots)

    public class AbilityBar : MonoBehaviour
    {
        [SerializeField] private Image AbilityBackground;
        [SerializeField] private AbilitySlot[] _abilitySlots;
        [SerializeField] private Sprite[] _earthAbilityBarSprites;
        [SerializeField] private Sprite[] _alterniaAbilityBarSprites;
        [SerializeField] private HUDImageSwapper _abilityBarImageSwapper;

        // Selectables within AbilityBar
        private List<Selectable> _selectables = new List<Selectable>();
        private Dictionary<string, CounterAbilitySwap> _abilitySwaps = new Dictionary<string, CounterAbilitySwap>();

        // Cache of number of active abilities
        private int _abilityCount;

        // Update abilities based on the party leader's abilities
        public void UpdateAbilities()
        {
            // Get new abilities from party leader
            List<AbilityData> _leaderAbilities = GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Abilities;

            // Assign values
            _selectables.Clear();
            // Abilities beyond the slot count are dropped. For example, 6 leader abilities and 4
            // slots give a count of 4.
            _abilityCount = Mathf.Min(_leaderAbilities.Count, _abilitySlots.Length);
            for (int i = 0; i < _abilityCount; ++i)
            {
                if (i < _abilitySlots.Length)
                {
                    _abilitySlots[i].AssignValue(_leaderAbilities[i]);
                    _selectables.Add(_abilitySlots[i].GetComponent<Selectable>());
                }
            }
            // Slots past the count are cleared, so a leader with fewer abilities never shows stale
            // icons.
            for (int i = _abilityCount; i < _abilitySlots.Length; ++i)
            {
                _abilitySlots[i].ClearValue();
            }

            //Change abilitybar accordingly based on active ability count
            UpdateAbilityBarSprites(_abilityCount);


            //Check to see if the incoming abilities have any counters that require an ability icon swap, like the Holii
            if (_abilitySwaps.Count > 0)
            {
                // Icon swaps recorded by SwapAbilityIcon are applied again to the newly assigned
                // slots. Each stored instance is passed back, so the inequality check there leaves
                // the dictionary unchanged while it is iterated.
                foreach (KeyValuePair<string, CounterAbilitySwap> counterSwap in _abilitySwaps)
                {
                    SwapAbilityIcon(counterSwap.Value);
                }
            }
        }

        public void ChangeBackground(Sprite _background)
        {
            AbilityBackground.sprite = _background;
        }

        /// <summary>
        /// The device and the slots form a loop. Device left goes to the last slot and right to the
        /// first, and the end slots lead back to the device. With one ability, the rightmost block
        /// overwrites the leftmost, so both directions of that slot go to the device. This relies
        /// on UpdateAbilities having filled _selectables to match _abilityCount.
        /// </summary>
        public void InitializeSelection(Selectable device)
        {
            Navigation nav = new Navigation();
            nav.mode = Navigation.Mode.Explicit;

            if (_abilityCount == 0)
            {
                if (device != null)
                {
                    nav.selectOnLeft = null;
                    nav.selectOnRight = null;
                    device.navigation = nav;
                    device.Select();
                }
                return;
            }

            if (device != null)
            {
                nav.selectOnLeft = _selectables[_abilityCount - 1];
                nav.selectOnRight = _selectables[0];
                device.navigation = nav;           // Device selectability

                nav.selectOnLeft = device;
                nav.selectOnRight = _abilityCount > 1 ? _selectables[1] : device;
                _selectables[0].navigation = nav;  // Leftmost ability selectability

                nav.selectOnLeft = _abilityCount > 1 ? _selectables[_abilityCount - 2] : device;
                nav.selectOnRight = device;
                _selectables[_abilityCount - 1].navigation = nav;  // Rightmost ability selectability

                device.Select();
            }
            else
            {
                // With no device, the first ability is selected and navigation is left as it was.
                _selectables[0].Select();
            }
        }

        //Used by Fire counter ability in manualty swap the icon to the incoming ablity to display the damage counter system of the Holii
        public void SwapAbilityIcon(CounterAbilitySwap counterSwap)
        {
            string abilityName = counterSwap.AbilityName;
            bool abilityfound = false;

            // This starts on slot 0's images but is used only when a slot matches. If several
            // slots match, the last one wins.
            Image[] _iconImages = _abilitySlots[0].gameObject.GetComponentsInChildren<Image>();

            //First, find the correct ability
            for (int i = 0; i < _abilitySlots.Length; i++)
            {
                if (_abilitySlots[i].Ability != null && _abilitySlots[i].Ability.DisplayName == abilityName)
                {
                    _iconImages = _abilitySlots[i].gameObject.GetComponentsInChildren<Image>();
                    abilityfound = true;
                }
            }

            if (!abilityfound)
            {
                return;
            }
            //Second, find the correct icon/sprite Component on the correct gameobject
            for (int i = 0; i < _iconImages.Length; i++)
            {
                if ((_iconImages[i].gameObject).name == "Icon")
                {
                    // counterValue indexes swapIcons, so it must lie within that array.
                    _iconImages[i].sprite = counterSwap.swapIcons[counterSwap.counterValue];//Finally, set the sprite! This is a toggle

                    //Maintain a dictionary of swap data, used primarily for when the Ability Bar is updated mid-encounter
                    if (_abilitySwaps.ContainsKey(counterSwap.AbilityName))
                    {
                        //Update if the swaps are different, such as if a counter was incremented or something
                        if (_abilitySwaps[counterSwap.AbilityName] != counterSwap)
                        {
                            _abilitySwaps[counterSwap.AbilityName] = counterSwap;
                        }
                    }
                    else
                    {
                        _abilitySwaps.Add(counterSwap.AbilityName, counterSwap);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first selected slot, or null when none is selected.
        /// </summary>
        public AbilitySlot GetActiveSlot()
        {
            foreach (AbilitySlot slot in _abilitySlots)
            {
                if (slot.IsSelected)
                {
                    return slot;
                }
            }
            return null;
        }

        private void UpdateAbilityBarSprites(int _numActiveAbilities)
        {
            // Both sprite arrays are indexed by the active count from 0 to the slot count. With 4
            // slots each array needs 5 sprites.
            _abilityBarImageSwapper.UpdateSprite(0, _earthAbilityBarSprites[_numActiveAbilities]);
            _abilityBarImageSwapper.UpdateSprite(1, _alterniaAbilityBarSprites[_numActiveAbilities]);

            _abilityBarImageSwapper.HUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }
    }
}
