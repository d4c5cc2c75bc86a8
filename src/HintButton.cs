/*
 * A HUD interactable shown as "?" whose verbs are hint verbs chosen by the party leader's hero and
 * the HUD sprite setting. Submit activates it and Cancel returns the HUD to explore mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
    public class HintButton : AbstractInteractable
    {
        [SerializeField] UnityEngine.UI.Image _icon;

        /// <summary>
        /// There are three hint arrays, one for each hero case in Verbs, and each is indexed by the
        /// HUD sprite setting.
        /// </summary>
        [Header("Joey Hints")]
        [SerializeField] Hints[] _hints;

        [Header("Jude Hints")]
        [SerializeField] Hints[] _judeHints;

        [Header("Xefros Hints")]
        [SerializeField] Hints[] _xefrosHints;

        public override string DisplayName
        {
            get
            {
                return "?";
            }
        }

        public override bool CanActivate
        {
            get { return true; }
        }

        /// <summary>
        /// Returns null when there is no current party, or when the chosen array is unset or empty.
        /// Heroes other than the two checked below use _hints.
        /// </summary>
        public override Verb[] Verbs
        {
            get
            {
                if (GameManager.instance._dynamicDataManager.CurrentParty == null)
                {
                    return null;
                }
                else
                {
                    var hero = GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Hero;

                    var hintsSet = _hints;
                    if (hero == HeroNum.Jude)
                    {
                        hintsSet = _judeHints;
                    }
                    else if (hero == HeroNum.Xefros)
                    {
                        hintsSet = _xefrosHints;
                    }

                    if (hintsSet != null && hintsSet.Length > 0)
                    {
                        // An index past the end or a null entry falls back to entry 0; with two
                        // entries, setting 3 uses hintsSet[0].
                        int index = GameManager.instance.Hud.CurrentSpriteSetting;
                        if (hintsSet.Length > index && hintsSet[index] != null) //This is a bit of a backup
                        {
                            return hintsSet[index].HintVerbs;
                        }
                        else
                        {
                            return hintsSet[0].HintVerbs; //Should act as a default case
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        //Interaction Functions
        public void Submit()
        {
            Activate();
        }

        public void Cancel()
        {
            GameManager.instance.Hud.ChangeState(HudState.Explore);
        }

        /// <summary>
        /// Unlike the handlers in InventorySlot, the select, pointer and deselect handlers here do
        /// nothing.
        /// </summary>
        public void Select()
        {

        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
           
        }

        public void Deselect()
        {

        }
    }
}
