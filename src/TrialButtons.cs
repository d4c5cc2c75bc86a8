/*
 * Drives the courtroom button panel. Click handlers for press, present, court record, stand and
 * the testimony arrows forward to the trial manager, the HUD or the active conversation, while
 * show and hide helpers toggle each button group. Most handlers share one cooldown through
 * IsCooldownReady, which also turns a click during an animating conversation line into a skip.
 * ShowCourtArrowButtons keeps one dot per testimony statement and centres the row, and
 * SetActiveTestimonyStatement highlights one dot and shows the hint head on another. Pressing
 * plays a one-second effect before the press reaches the trial manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AdventureCore
{
    public class TrialButtons : MonoBehaviour
    {
        /// <summary>
        /// Seconds after an accepted click during which further clicks are ignored.
        /// </summary>
        public float ButtonCooldownTimer = 0.15f;

        public GameObject CourtTestimonyButtons;
        public Button CourtPressButton;

        public GameObject CourtDefenseButtons;
        public GameObject CourtMenuButton;
        public GameObject CourtHintButton;

        public GameObject CourtArrowButtons;
        public Button CourtLeftArrowButton;
        public Button CourtRightArrowButton;

        public GameObject CourtConvoImage;
        public Image CourtConvoIcon;

        public GameObject CourtCenteredConvoImage;
        public Image CourtCenteredConvoIcon;

        public GameObject TestimonyIndicatorParent;
        public GameObject InactiveTestimonyDotTemplate;
        public Sprite ActiveTestimonyDotSprite;
        public Sprite InactiveTestimonyDotSprite;
        /// <summary>
        /// Time.time of the last accepted click. It starts at 0, so clicks in the first
        /// ButtonCooldownTimer seconds of play are ignored.
        /// </summary>
        private float _buttonCooldown;

        private List<Image> _testimonyIndicators = new List<Image>();
        /// <summary>
        /// The parent's anchored X from the first ShowCourtArrowButtons call, the fixed centre that
        /// later calls offset from.
        /// </summary>
        private float? _testimonyIndicatorStartX;

        private Coroutine _pressButtonCoroutine;
        /// <summary>
        /// True from the press click until DoPressOutcome has handed the press to the trial
        /// manager.
        /// </summary>
        public bool IsPressSequenceRunning { get { return _pressButtonCoroutine != null; } }

        public void OnPressButtonClick()
        {
            // Clears UI selection so the clicked button doesn't keep focus. This runs before the
            // cooldown check, so rejected clicks also deselect.
            EventSystem.current.SetSelectedGameObject(null);
            if (!IsCooldownReady())
                return;
            // Only accepted clicks restart the cooldown.
            _buttonCooldown = Time.time;

            // Hold It animation
            _pressButtonCoroutine = StartCoroutine(DoPressOutcome());
        }

        public void OnPresentButtonClick()
        {
            EventSystem.current.SetSelectedGameObject(null);
            if (!IsCooldownReady())
                return;
            _buttonCooldown = Time.time;

            // A statement's special present outcome replaces opening the evidence view.
            if (SceneManager.instance.TrialManager.HasSpecialPresentOutcome())
            {
                SceneManager.instance.TrialManager.RunSpecialPresentOutcome();
                return;
            }

            GameManager.instance.Hud.ShowCourtRecord(TrialWindow.TrialWindowViews.Evidence, false, true, false);
        }

        public void OnCourtRecordButtonClick()
        {
            EventSystem.current.SetSelectedGameObject(null);
            if (!IsCooldownReady())
                return;
            _buttonCooldown = Time.time;
            GameManager.instance.Hud.ShowCourtRecord(TrialWindow.TrialWindowViews.Default, false, false, false);
        }

        public void OnStandButtonClick()
        {
            EventSystem.current.SetSelectedGameObject(null);
            if (!IsCooldownReady())
                return;
            _buttonCooldown = Time.time;

            GameManager.instance.Hud.GetActiveConversationUI().EndConversation();
        }

        public void OnLeftScrollArrowClick()
        {
            EventSystem.current.SetSelectedGameObject(null);
            if (!IsCooldownReady())
                return;
            _buttonCooldown = Time.time;
            SceneManager.instance.TrialManager.LeftArrowClick();
        }

        public void OnRightArrowClick()
        {
            EventSystem.current.SetSelectedGameObject(null);
            if (!IsCooldownReady())
                return;
            _buttonCooldown = Time.time;
            SceneManager.instance.TrialManager.RightArrowClick();
        }

        public void ShowCourtMenuButton()
        {
            CourtMenuButton.SetActive(true);
        }

        public void HideCourtMenuButton()
        {
            CourtMenuButton.SetActive(false);
        }

        public void ShowCourtHintButton()
        {
            CourtHintButton.SetActive(true);
        }

        /// <summary>
        /// Uses activeInHierarchy, so this is false when a parent is hidden even if the button
        /// itself is active.
        /// </summary>
        public bool IsCourtHintButtonActive()
        {
            return CourtHintButton.activeInHierarchy;
        }

        public void HideCourtHintButton()
        {
            CourtHintButton.SetActive(false);
        }

        public void ShowCourtTestimonyButtons()
        {
            CourtTestimonyButtons.SetActive(true);    
        }

        public void HideCourtTestimonyButtons()
        {
            CourtTestimonyButtons.SetActive(false);
        }

        public void SetCourtPressButtonActive(bool isActive)
        {
            // Changes interactability only; the button stays visible.
            CourtPressButton.interactable = isActive;
        }

        public void ShowCourtDefenseButtons()
        {
            CourtDefenseButtons.SetActive(true);
        }

        public void HideCourtDefenseButtons()
        {
            CourtDefenseButtons.SetActive(false);
        }

        /// <summary>
        /// Requires at least one statement, since the dot width is read from the first indicator.
        /// Dots are cloned from the template or removed from the front until their count matches
        /// the statement count.
        /// </summary>
        public void ShowCourtArrowButtons(int numStatementsInTestimony)
        {
            RectTransform dotParent = TestimonyIndicatorParent.GetComponent<RectTransform>();
            // Cached once, so repeated calls recentre from the original position instead of
            // drifting further left each time.
            if (_testimonyIndicatorStartX == null)
                _testimonyIndicatorStartX = dotParent.anchoredPosition.x;

            CourtArrowButtons.SetActive(true);

            while (numStatementsInTestimony > _testimonyIndicators.Count)
            {
                _testimonyIndicators.Add(Instantiate(InactiveTestimonyDotTemplate, TestimonyIndicatorParent.transform).GetComponent<Image>());
            }

            while (numStatementsInTestimony < _testimonyIndicators.Count)
            {
                Destroy(_testimonyIndicators[0].gameObject);
                _testimonyIndicators.RemoveAt(0);
            }

            // Move to the left by half the width of each indicator per new indicator
            float indicatorWidth = _testimonyIndicators[0].GetComponent<RectTransform>().sizeDelta.x;
            // Shifts the row left by half its width to centre it. For example, start X 0, dots 20
            // wide and 5 statements give 0 - 20 * 5 / 2 = -50.
            float newX = _testimonyIndicatorStartX.Value - indicatorWidth * numStatementsInTestimony / 2.0f;
            dotParent.anchoredPosition = new Vector2(newX, dotParent.anchoredPosition.y);
        }

        public void SetLeftArrowActive(bool isActive)
        {
            CourtLeftArrowButton.interactable = isActive;
        }

        public void SetRightArrowActive(bool isActive)
        {
            CourtRightArrowButton.interactable = isActive;
        }

        /// <summary>
        /// An index outside the dot range leaves every dot inactive.
        /// </summary>
        public void SetActiveTestimonyStatement(int activeTestimonyIndex, int tyziasHintIndex)
        {
            for (int i = 0; i < _testimonyIndicators.Count; i++)
            {
                if (i == activeTestimonyIndex)
                {
                    _testimonyIndicators[i].sprite = ActiveTestimonyDotSprite;
                }
                else
                {
                    _testimonyIndicators[i].sprite = InactiveTestimonyDotSprite;
                }
            }
            ShowTyziasHintHead(tyziasHintIndex);
        }

        /// <summary>
        /// Only the dot at testimonyIndex shows its head; any other value, such as -1, hides them
        /// all.
        /// </summary>
        public void ShowTyziasHintHead(int testimonyIndex)
        {
            for (int i = 0; i < _testimonyIndicators.Count; i++)
            {
                // Each dot's first child is the hint head, so the dot template needs at least one
                // child.
                GameObject tyziasHead = _testimonyIndicators[i].transform.GetChild(0).gameObject;
                if (i == testimonyIndex)
                {
                    tyziasHead.SetActive(true);
                }
                else
                {
                    tyziasHead.SetActive(false);
                }
            }
        }

        public void HideCourtArrowButtons()
        {
            CourtArrowButtons.SetActive(false);
        }

        public void ShowCourtConvoImage(Sprite iconSprite)
        {
            CourtConvoIcon.sprite = iconSprite;
            CourtConvoImage.SetActive(true);
        }

        public void HideCourtConvoImage()
        {
            CourtConvoImage.SetActive(false);
        }

        public void ShowCourtCenteredConvoImage(Sprite iconSprite)
        {
            CourtCenteredConvoIcon.sprite = iconSprite;
            CourtCenteredConvoImage.SetActive(true);
        }

        public void HideCeneteredCourtConvoImage()
        {
            CourtCenteredConvoImage.SetActive(false);
        }

        public void OnTrialHintButtonClick()
        {
            // Unlike the other click handlers, this one skips the deselect and cooldown steps and
            // does nothing without a trial manager.
            if (SceneManager.instance.TrialManager != null)
            {
                SceneManager.instance.TrialManager.OnHintButtonClick();
            }
            else
            {
                return;
            }
        }

        private bool IsCooldownReady()
        {
            // For example, a last accepted click at 10.0 s with the 0.15 s timer rejects clicks
            // until 10.15 s.
            if (Time.time < _buttonCooldown + ButtonCooldownTimer)
            {
                return false;
            }

            // If a conversation line is animating, let the click skip it instead of triggering the button
            if (GameManager.instance.Hud.GetActiveConversationUI() != null && GameManager.instance.Hud.GetActiveConversationUI().IsConversationLineAnimating())
            {
                // The click advances the line and is consumed without restarting the cooldown.
                GameManager.instance.Hud.GetActiveConversationUI().OnAdvanceLineClick();
                return false;
            }

            return true;
        }

        // Hold It animation
        private IEnumerator DoPressOutcome()
        {
            GameManager.instance.Hud.ScreenVFX.TriggerHoldItVFX();
            // The one-second wait lets the effect play before the trial manager handles the press.
            yield return new WaitForSeconds(1f);
            SceneManager.instance.TrialManager.OnWitnessPress();
            // Cleared only when the sequence completes, which ends IsPressSequenceRunning.
            _pressButtonCoroutine = null;
        }
    }
}
