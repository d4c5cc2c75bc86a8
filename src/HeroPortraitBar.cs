/*
 * Drives the hero portrait bar, which has one button per hero slot, an Animator whose bool
 * parameters mark the selected hero and the available ones, and optional leader counters. Click
 * and prev/next requests pass the guards in SwitchToCharacter, which then either runs a custom
 * outcome or calls ForceSwitchToCharacter. ForceSwitchToCharacter and SetPortrait both clear every
 * Animator bool, mark the new selection, refresh availability and update the counters.
 * _selectedHero is the slot index all of these share.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HeroPortraitBar : MonoBehaviour
    {
        /// <summary>
        /// Indexed by hero number: slot i is paired with GetHero(i) throughout.
        /// </summary>
        [SerializeField]
        HeroSlotData[] _heroSlots;

        public float SwitchDelayTime = 0.25f;
        /// <summary>
        /// When this sequence will activate, a switch runs it instead of switching directly.
        /// </summary>
        public OutcomeSequence CustomSwitchOutcome;
        public bool DisableSwitching;

        [System.Serializable]
        public class HeroSlotData
        {
            public Button HeroButton;
            public CounterData HeroLeaderCounter;
        }

        /// <summary>
        /// Slot index of the selected hero, also used to build the "{index}Available" parameter
        /// names.
        /// </summary>
        int _selectedHero;
        float _switchDelay;
        Animator _animator;

        void Start()
        {
            GameManager gm = GameManager.instance;
            for (int i = 0; i < _heroSlots.Length; i++)
            {
                var hero = gm._dynamicDataManager.GetHero(i);

                if (hero != null)
                {
                    _heroSlots[i].HeroButton.interactable = gm._dynamicDataManager.GetHero(i).Unlocked;
                }

                // Make any transparencies unclickable in the hero bar
                foreach (var image in _heroSlots[i].HeroButton.GetComponentsInChildren<Image>())
                {
                    // Pixels with alpha below 0.1 stop receiving raycasts, so clicks pass through
                    // the clear parts of a portrait.
                    image.alphaHitTestMinimumThreshold = 0.1f;
                }
            }
        }

        void OnEnable()
        {
            SetPortrait();
        }

        /// <summary>
        /// Fetched lazily because SetPortrait runs from OnEnable, which can come before Start.
        /// </summary>
        Animator animator
        {
            get
            {
                if (!_animator)
                {
                    _animator = GetComponent<Animator>();
                }

                return _animator;
            }
        }

        /// <summary>
        /// The Available bool is set only for slots other than the selected one, so the selected
        /// slot's flag stays false.
        /// </summary>
        public void UnlockHero(int index)
        {
            _heroSlots[index].HeroButton.interactable = true;

            if (index != _selectedHero)
            {
                animator.SetBool($"{index}Available", true);
            }
        }

        public void DisableHero(int index)
        {
            _heroSlots[index].HeroButton.interactable = false;
            animator.SetBool($"{index}Available", false);
        }

        public void OnSwitchHeroClick(int i)
        {
            if (SceneManager.instance.HasPendingVerb) return;
            
            if (DisableSwitching) return;

            if (SceneManager.instance.isZoomed) return;

            SwitchToCharacter(i);
        }

        bool IsTroll(int heroIdx)
        {
            return (heroIdx == (int)HeroNum.Xefros);
        }

        /// <summary>
        /// Returns without switching when the current hero can't move, a scene transition is
        /// running, outcomes are pending or the delay hasn't passed. It does nothing when the
        /// target is already party leader.
        /// </summary>
        public void SwitchToCharacter(int i)
        {
            // Adding a safeguard to let Switching happen using Q/E keys without disabling the
            // buttons etc.
            if (SceneManager.instance != null)
            {
                if (!SceneManager.instance.CurrentHero.CanMove)
                    return;
            }

            if (SceneWrangler.instance.isTransitioning)
            {
                return;
            }

            if (GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader !=
                GameManager.instance._dynamicDataManager.GetHero(i))
            {
                if (SceneManager.instance.HasPendingOutcomes())
                {
                    return;
                }
                // Time.time == 0 lets a switch through on the first frame. With SwitchDelayTime
                // 0.25, a switch at 10.0 sets the gate to 10.25, and a call at 10.1 is refused
                // without moving the gate.
                if (Time.time == 0 || Time.time > _switchDelay)
                {
                    _switchDelay = Time.time + SwitchDelayTime;
                }
                else
                {
                    return;
                }

                if (CustomSwitchOutcome.WillActivate())
                {
                    CustomSwitchOutcome.RunSequence();
                }
                else
                {
                    ForceSwitchToCharacter(i);
                }
            }
        }

        /// <summary>
        /// Switches without the guards of SwitchToCharacter and cancels any item or inventory
        /// targeting first.
        /// </summary>
        public void ForceSwitchToCharacter(int i)
        {
            // If the Cursor is targeting an item when the switch happens,
            // Cancel any existing target.
            if (GameManager.instance.Hud.State == HudState.Target || GameManager.instance.Hud.State == HudState.InventoryTarget)
                SceneManager.instance.CancelTarget();
            
            var hero = GameManager.instance._dynamicDataManager.GetHero(i);
            // Clearing every bool resets both the Selected and the Available flags. The lines
            // below and SetupHeroPortraitVisibility set them again.
            foreach (AnimatorControllerParameter param in this.animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Bool)
                {
                    Debug.Log("Setting parameter " + param.name + " to false");
                    this.animator.SetBool(param.name, false);
                }
            }

            animator.SetBool($"{hero.DisplayName}Selected", true);
            Cursor.instance.race = hero.race;

            // The old slot becomes available again and the new one is marked unavailable before
            // the visibility pass.
            animator.SetBool($"{_selectedHero}Available", true);
            _selectedHero = i;
            animator.SetBool($"{_selectedHero}Available", false);
            SetupHeroPortraitVisibility();
            GameManager.instance.ChangeHero(i);

            UpdateLeaderCounters();
        }

        /// <summary>
        /// With a selected inventory slot, this runs that item's "Look" verb. Otherwise, with an
        /// active ability slot, it runs the ability's "Look" verb, and with neither it enters
        /// looking mode. A missing Look verb does nothing and keeps the selection.
        /// </summary>
        public void Look()
        {
            bool inventorySlotSelected = GameManager.instance.Hud.InventoryBar.CurrentlySelectedSlot != null;
            AbilitySlot activeAbilitySlot = GameManager.instance.Hud.AbilityBar.GetActiveSlot();
            if (inventorySlotSelected)
            {
                InventorySlot inventorySlot = GameManager.instance.Hud.InventoryBar.CurrentlySelectedSlot;

                Verb verb = inventorySlot.Item.Verbs.Where(v => v.Name == "Look").FirstOrDefault();
                if (verb == null)
                {
                    return;
                }

                SceneManager.instance.DoVerb(inventorySlot, verb);
                inventorySlot.Deselected();
                SceneManager.instance.CancelTarget();
            }
            else if (activeAbilitySlot != null)
            {
                Verb verb = activeAbilitySlot.Ability.Verbs.Where(v => v.Name == "Look").FirstOrDefault();
                if (verb == null)
                {
                    return;
                }

                SceneManager.instance.DoVerb(activeAbilitySlot, verb);
                activeAbilitySlot.Deselected();
                SceneManager.instance.CancelTarget();
            }
            else
            {
                SceneManager.instance.EnterLookingMode();
            }
        }

        /// <summary>
        /// Rebuilds the bar from the current party leader. The reset loop also clears the two
        /// Available flags set just above, and SetupHeroPortraitVisibility then sets Available for
        /// every unlocked slot except the new _selectedHero.
        /// </summary>
        public void SetPortrait()
        {
            var hero = GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader;
            animator.SetBool($"{_selectedHero}Available", true);

            // The leader's Hero enum value is used as the slot index, so the enum order must match
            // the slot order.
            _selectedHero = (int)hero.Hero;
            animator.SetBool($"{_selectedHero}Available", false);

            foreach (AnimatorControllerParameter param in animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Bool)
                {
                    animator.SetBool(param.name, false);
                }
            }
            animator.SetBool($"{hero.DisplayName}Selected", true);

            SetupHeroPortraitVisibility();
            UpdateLeaderCounters();
        }

        /// <summary>
        /// Unlocked heroes go through UnlockHero and missing or locked ones through DisableHero, so
        /// every slot's button and Available flag are rewritten.
        /// </summary>
        public void SetupHeroPortraitVisibility()
        {
            for (int i = 0; i < _heroSlots.Length; i++)
            {
                if (GameManager.instance._dynamicDataManager.GetHero(i) != null && GameManager.instance._dynamicDataManager.GetHero(i).Unlocked)
                {
                    UnlockHero(i);
                }
                else
                {
                    DisableHero(i);
                }
            }
        }

        /// <summary>
        /// Steps backwards with wrap-around to the nearest interactable slot; from slot 0 with
        /// three slots it checks 2 and then 1. The result still goes through the guards of
        /// SwitchToCharacter.
        /// </summary>
        public void SwitchToPrevCharacter()
        {
            Debug.Log("Switching to Previous Character");
            var index = _selectedHero;
            do
            {
                index = (index == 0) ? _heroSlots.Length - 1 : index - 1;
            } while (!_heroSlots[index].HeroButton.interactable);

            SwitchToCharacter(index);
        }

        /// <summary>
        /// Forward counterpart of SwitchToPrevCharacter, wrapping from the last slot to 0.
        /// </summary>
        public void SwitchToNextCharacter()
        {
            Debug.Log("Switching to Next character");
            var index = _selectedHero;
            do
            {
                index = (index == _heroSlots.Length - 1) ? 0 : index + 1;
            } while (!_heroSlots[index].HeroButton.interactable);

            SwitchToCharacter(index);
        }
        /// <summary>
        /// The selected slot's counter is incremented and its button moved first among its
        /// siblings, and every other slot's counter is decremented. Slots without a counter are
        /// skipped, including the sibling move.
        /// </summary>
        void UpdateLeaderCounters()
        {
            for (int i = 0; i < _heroSlots.Length; i++)
            {
                if (_heroSlots[i].HeroLeaderCounter == null) continue;

                if (i == _selectedHero)
                {
                    _heroSlots[i].HeroLeaderCounter.Increment();
                    _heroSlots[i].HeroButton.transform.SetAsFirstSibling();
                }
                else
                {
                    _heroSlots[i].HeroLeaderCounter.Decrement();
                }
            }
        }
    }
}
