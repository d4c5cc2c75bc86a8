/*
 * Keeps a row of InventorySlot objects in step with the party leader's inventory. UpdateInventory
 * reuses pooled slots, creates more from the prefab when needed and hides the extras, and it gives
 * each slot its item's animator, counter drivers and quantity. Slot frames follow the HUD sprite
 * setting through OnHUDChange, and currentHUDNum keeps that setting for slots created later. Icon
 * swaps passed to SwapItemIcon are stored by ability name and applied again after each rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace AdventureCore
{
    public class InventoryBar : MonoBehaviour
    {
        [SerializeField] Image bar;
        [SerializeField] Button _upButton;
        [SerializeField] Button _downButton;
        [SerializeField] Transform _slotContainer;
        [SerializeField] InventorySlot _inventorySlotPrefab;
        public InventoryScroller scroller;
        int currentHUDNum = 0;

        /// <summary>
        /// The pool is never shrunk; entries past the inventory count are only deactivated.
        /// </summary>
        List<InventorySlot> _inventorySlots = new List<InventorySlot>();
        /// <summary>
        /// Rebuilt in UpdateInventory so it holds only the active slots, in inventory order.
        /// </summary>
        List<Selectable> _selectables = new List<Selectable>();
        Dictionary<string, CounterAbilitySwap> _itemSwaps = new Dictionary<string, CounterAbilitySwap>();

        [SerializeField] Sprite[] inventorySlotSprites;

        /// <summary>
        /// Returns the first slot whose selected flag is set, or null; the scan includes inactive
        /// pooled slots.
        /// </summary>
        public InventorySlot CurrentlySelectedSlot
        {
            get
            {
                return _inventorySlots.Where(s => s.selected).FirstOrDefault();
            }
        }

        /// <summary>
        /// The pool is empty at Awake, so this call mainly sets currentHUDNum for slots created
        /// later.
        /// </summary>
        void Awake()
        {
            GameManager.instance.Hud.SubscribeHUDChange(OnHUDChange);
            OnHUDChange(GameManager.instance.Hud.CurrentSpriteSetting);
        }

        public void OnUpClick()
        {

        }

        public void OnDownClick()
        {

        }

        public void UpdateInventory()
        {
            int index = 0;
            var items = GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Inventory;
            _selectables.Clear();
            foreach(InventoryRecord _data in items)
            {
                InventorySlot _slot;

                // if out of slots, make more
                if (index == _inventorySlots.Count)
                {
                    _slot = Instantiate(_inventorySlotPrefab);
                    _slot.gameObject.GetComponent<Animator>().runtimeAnimatorController = _data.Data.AnimatorController;
                    _slot.gameObject.GetComponent<Animator>().enabled = _data.Data.AnimatorController != null;
                    _slot.gameObject.SetActive(true);


                    // Reused slots already have their frame from OnHUDChange, so only new ones
                    // need it here.
                    _slot.ChangeBackground(inventorySlotSprites[currentHUDNum]);


                    if (_data.Data.CounterAnimDrivers.Length > 0)
                    {
                        var driver = _slot.gameObject.AddComponent<CounterAnimationParamDriver>();
                        driver.AnimatorChangesScenes = true;
                        driver.CounterAnimationParameters = _data.Data.CounterAnimDrivers;
                        driver.Reinitialize();
                    }

                    _inventorySlots.Add(_slot);
                    _slot.transform.SetParent(_slotContainer, false);
                }
                // otherwise, use what we have
                else
                {
                    _slot = _inventorySlots[index];
                    _slot.gameObject.GetComponent<Animator>().runtimeAnimatorController = _data.Data.AnimatorController;
                    _slot.gameObject.GetComponent<Animator>().enabled = _data.Data.AnimatorController != null;
                    _slot.gameObject.SetActive(true);

                    //Remove all aniamtor parameter drivers.
                    var drivers = _slot.GetComponents<CounterAnimationParamDriver>();
                    foreach (var driver in drivers)
                    {
                        Destroy(driver);
                    }

                    //Add a new driver if necessary.
                    if (_data.Data.CounterAnimDrivers.Length > 0)
                    {
                        var driver = _slot.gameObject.AddComponent<CounterAnimationParamDriver>();
                        driver.AnimatorChangesScenes = true;
                        driver.CounterAnimationParameters = _data.Data.CounterAnimDrivers;
                        driver.Reinitialize();
                    }
                }
                _selectables.Add(_slot.GetComponent<Selectable>());
                _slot.SetItem(_data.Data, _data.Quantity);
                index++;
            }
            // Slots past the item count are hidden rather than destroyed, so the next call can
            // reuse them.
            for (int i = index; i < _inventorySlots.Count; i++)
            {
                _inventorySlots[i].gameObject.SetActive(false);
            }

            // When the data Layer is transferred to the next Room,
            // Retain the Swapped Icons in the Inventory.
            if (_itemSwaps.Count > 0)
            {
                // Each stored swap is reapplied because reuse can put a different item in the slot
                // that showed the swapped icon.
                foreach (KeyValuePair<string, CounterAbilitySwap> kvp in _itemSwaps)
                {
                    SwapItemIcon(kvp.Value);
                }
            }
        }

        public void InitializeSelection()
        {
            // Needs UpdateInventory to have put at least one slot in _selectables.
            _selectables[0].Select();
        }

        /// <summary>
        /// Every pooled slot, active or not, gets the frame for the new setting.
        /// </summary>
        public void OnHUDChange(int _newNumber)
        {
            for (int i = 0; i < _inventorySlots.Count; i++)
            {
                _inventorySlots[i].ChangeBackground(inventorySlotSprites[_newNumber]);
            }
            currentHUDNum = _newNumber;
        }


        /// <summary>
        /// Steps back from index with wrap-around until an active, interactable selectable is
        /// found; from 0 in a list of four, it checks 3 first.
        /// </summary>
        Selectable FindPrevItem(int index)
        {
            do
            {
                index--;

                if (index == -1)
                {
                    index = _selectables.Count - 1;
                }
            } while (!_selectables[index].gameObject.activeSelf || !_selectables[index].interactable);

            return _selectables[index];
        }

        /// <summary>
        /// Forward counterpart of FindPrevItem, wrapping from the last entry to 0.
        /// </summary>
        Selectable FindNextItem(int index)
        {
            do
            {
                index++;

                if (index == _selectables.Count)
                {
                    index = 0;
                }
            } while (!_selectables[index].gameObject.activeSelf || !_selectables[index].interactable);

            return _selectables[index];
        }

        /// <summary>
        /// Finds the last slot whose item's DisplayName equals AbilityName and sets its child
        /// Images named "Icon" to swapIcons[counterValue]. The swap is recorded under that name
        /// only when such an Icon image exists. Without a matching item, nothing changes.
        /// </summary>
        public void SwapItemIcon(CounterAbilitySwap counterSwap)
        {
            if (_inventorySlots.Count > 0)
            {
                string abilityName = counterSwap.AbilityName;
                bool abilityExist = false;
                // This starts as slot 0's images but is used only after a match replaces it.
                var images = _inventorySlots[0].gameObject.GetComponentsInChildren<Image>();
                for (int i = 0; i < _inventorySlots.Count; i++)
                {
                    if (_inventorySlots[i].Item != null)
                    {
                        if (_inventorySlots[i].Item.DisplayName == abilityName)
                        {
                            images = _inventorySlots[i].gameObject.GetComponentsInChildren<Image>();
                            abilityExist = true;
                        }
                    }
                }

                // Return if Ability doesn't exist.
                if (!abilityExist) return;

                for (int j = 0; j < images.Length; j++)
                {
                    if (images[j].gameObject.name == "Icon")
                    {
                        images[j].sprite = counterSwap.swapIcons[counterSwap.counterValue];
                        if (_itemSwaps.ContainsKey(counterSwap.AbilityName))
                        {
                            if (_itemSwaps[counterSwap.AbilityName] != counterSwap)
                            {
                                _itemSwaps[counterSwap.AbilityName] = counterSwap;
                            }
                        }
                        else
                        {
                            _itemSwaps.Add(counterSwap.AbilityName, counterSwap);
                        }
                    }
                }
            }
        }
    }
}
