using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Puzzle window to "present" evidence + suspect/testimony.
/// Gather testimony from Suspects from the "Suspects" page based on finding not-quite-correct "hints".
/// You get enough evidence (???) from finding contradictory items.
/// 
/// Once you achieve the correct testimony and evidence (??), you are able to "Present" the evidence (button is visible to give indication)
/// </summary>
public class TrialWindow : MonoBehaviour
{
    /// <summary>
    /// Trial Window Views
    /// What page is active for the TrialWindow
    /// </summary>
    public enum TrialWindowViews
    {
        /// <summary>
        /// Not Set Yet
        /// </summary>
        Default,
        /// <summary>
        /// Displaying Evidence
        /// </summary>
        Evidence,
        /// <summary>
        /// Displaying Suspects
        /// </summary>
        Suspects,
        /// <summary>
        /// Displaying Timeline
        /// </summary>
        Timeline,
        List
    }

    /// <summary>
    /// These are the prefab templates for the two item kinds.
    /// </summary>
    public TrialItemView EvidenceItemTemplate;
    public TrialItemView SuspectItemTemplate;

    /// <summary>
    /// Button to "Present" the selected piece of Evidence
    /// </summary>
    [Header("Buttons")]
    public Button PresentButton;

    /// <summary>
    /// Button to switch the Views to Evidence
    /// </summary>
    public Button EvidenceViewButton;

    /// <summary>
    ///  Image for the highlight area of EvidenceViewButton
    /// </summary>
    public Image EvidenceViewHighlight;

    /// <summary>
    /// Button to switch the Views to Suspects
    /// </summary>
    public Button SuspectsViewButton;

    /// <summary>
    /// Image for the highlight area of SuspectsViewButton
    /// </summary>
    public Image SuspectsViewHighlight;

    /// <summary>
    /// Button to switch the Views to Timeline
    /// </summary>
    public Button TimelineViewButton;

    /// <summary>
    /// Image for the highlight area of TimelineViewButton
    /// </summary>
    public Image TimelineViewHighlight;

    /// <summary>
    /// Button to Close out the Court Record
    /// </summary>
    public Button CloseButton;

    /// <summary>
    /// Button to Close out the Court Record (Click anywhere to Close)
    /// </summary>
    public Button CloseButtonClickCatcher;


    /// <summary>
    /// Button to Get a Hint from the Present Screen
    /// </summary>
    public Button HintButton;

    /// <summary>
    /// The Evidence Trial Window View.
    /// Used to reference the evidence in this view and to control the views activation in in the even it has to 
    /// switch to this or be deactived by switching to a new one.
    /// </summary>
    [Header("View")]
    public AdventureCore.TrialWindowView EvidenceView;


    /// <summary>
    /// The Suspects Trial Window View.
    /// Used to reference the evidence in this view and to control the views activation in in the even it has to 
    /// switch to this or be deactived by switching to a new one.
    /// </summary>
    public AdventureCore.TrialWindowView SuspectsView;

    /// <summary>
    /// The Timeline View GameObject
    /// Will Navigate from Previous screens to it.
    /// </summary>
    public GameObject TimelineView;


    // Object Selection

    /// <summary>
    /// The View that displays information about the presented item, such as:
    /// - A Title
    /// - A Description
    /// - A Present Button
    /// - Possible scroll arrows to look between items
    /// </summary>
    public GameObject SelectItemView;

    /// <summary>
    /// Evidence Icon Background
    /// </summary>
    public GameObject SelectObjectEvidenceBG;

    /// <summary>
    /// Suspect Icon Background
    /// </summary>
    public GameObject SelectObjectSuspectBG;

    /// <summary>
    /// The Image on [SelectItemView] (the selected evidence) to show the BIG icon.
    /// </summary>
    public Image SelectItemViewEvidenceImage;

    /// <summary>
    /// The Image on [SelectItemView] (the selected evidence) to show the BIG icon.
    /// </summary>
    public Image SelectItemViewSuspectImage;


    /// <summary>
    /// The description of the single chosen item
    /// </summary>
    public TextMeshProUGUI SelectItemText;


    /// <summary>
    /// The title of the single chosen item
    /// </summary>
    public TextMeshProUGUI SelectItemTitle;

    /// <summary>
    /// Left Item Arrow
    /// Can be navigated to previous item by using it.
    /// </summary>
    public Button SelectItemLeftArrow;

    /// <summary>
    /// Right Item Arrow
    /// Can be navigated to next item by using it.
    /// </summary>
    public Button SelectItemRightArrow;

    /// <summary>
    /// Text that prompts player to select a second item for evidence rules
    /// </summary>
    public TextMeshProUGUI MultiSelectPrompt;

    private TrialItemView _selectedItem;
    private GameObject _activeView;
    private bool _forcePresent;
    private bool _allowPresent;
    private bool _multiplePresent;
    private TrialWindowViews _lastViewOpen;
    private bool _keepPresentedItems;
    List<TrialItemView> _presentedItems = new List<TrialItemView>();

    /// <summary>
    /// This is true while the window is open in two-item mode and stays true until the next open.
    /// </summary>
    public bool IsMultiplePresent {
        get {
            return _multiplePresent;
        }
    }
    /// <summary>
    /// This returns the live list, not a copy. The window clears it on close and on plain opens.
    /// </summary>
    public List<TrialItemView> PresentedItems {
        get {
            return _presentedItems;
        }
    }

    /// <summary>
    /// Sets up the internal variables
    /// Opens up the Court Record On a specific page
    /// </summary>
    /// <param name="viewToOpen">What page to open to</param>
    /// <param name="forcePresent">Force present the values contained within</param>
    /// <param name="allowPresent">Should Pressntation by allowed</param>
    public void OpenCourtRecord(TrialWindowViews viewToOpen, bool forcePresent, bool allowPresent, bool multiplePresent) {
        // Mode and flags are stored before any Show call. The Show methods refresh the views with
        // this window, and UpdateButtonStates reads these fields.
        _forcePresent = forcePresent;
        _allowPresent = allowPresent;
        _multiplePresent = multiplePresent;
        _lastViewOpen = viewToOpen;

        // A normal open starts with no presented items. Only RestoreCourtRecord carries the
        // earlier picks over.
        if (!_keepPresentedItems) {
            _presentedItems.Clear();
        }

        // Default means "reopen where we were". Force present is dropped here, so a Default open
        // can always change page and close.
        if (viewToOpen == TrialWindowViews.Default) {
            if (_forcePresent) {
                Debug.LogError("Ignoring force present due to default view open!!");
                _forcePresent = false;
            }
            // Nothing set, actually open the last window we were in
            if (_activeView == SuspectsView.gameObject) {
                _lastViewOpen = TrialWindowViews.Suspects;
                ShowSuspectsWindow();
            } else if (_activeView == TimelineView) {
                _lastViewOpen = TrialWindowViews.Timeline;
                ShowTimelineWindow();
            } else {
                _lastViewOpen = TrialWindowViews.Evidence;
                ShowEvidenceWindow();
            }
        } else {
            if (viewToOpen == TrialWindowViews.Evidence) {
                ShowEvidenceWindow();
            } else if (viewToOpen == TrialWindowViews.Suspects) {
                ShowSuspectsWindow();
            } else if (viewToOpen == TrialWindowViews.Timeline) {
                ShowTimelineWindow();
            }
        }

        // This runs after the page is chosen, so it sees the final _forcePresent value.
        UpdateButtonStates();

        // Multi select prompt
        if (_multiplePresent) {
            MultiSelectPrompt.gameObject.SetActive(true);
            // After a restore with one item already presented, the prompt asks for the second item
            // instead of "Select Two".
            if (_presentedItems.Count == 0) {
                MultiSelectPrompt.text = "Select Two";
            } else {
                MultiSelectPrompt.text = "Select Another!";
            }
        } else {
            MultiSelectPrompt.gameObject.SetActive(false);
        }


        // Hint Button
        if(AdventureCore.GameManager.instance.Hud.CourtTrialButtons.IsCourtHintButtonActive()) {
            HintButton.gameObject.SetActive(true);
        } else {
            HintButton.gameObject.SetActive(false);
        }

        // This resets the restore flag so later plain opens clear the presented list again.
        _keepPresentedItems = false;
    }

    /// <summary>
    /// This function reopens a presemt court record after it closing with an exception
    /// - Presents are considered "first" of 2, so with the exception, that item would have been closed.
    /// - This function reopens the record with the items presented already.
    /// 
    /// - It also KEEPS the ones that were presented.
    /// </summary>
    /// <param name="viewToOpen"></param>
    /// <param name="forcePresent"></param>
    /// <param name="allowPresent"></param>
    /// <param name="multiplePresent"></param>
    /// <param name="presentedItems"></param>
    public void RestoreCourtRecord(TrialWindowViews viewToOpen, bool forcePresent, bool allowPresent, bool multiplePresent, List<TrialItemView> presentedItems) {
        // The flag must be set before OpenCourtRecord runs, because OpenCourtRecord empties the
        // presented list unless this flag is true. OpenCourtRecord turns it off again at the end,
        // so it applies to this one reopen only.
        _keepPresentedItems = true;
        // A new list is built from the caller's items. Clearing or adding here later does not
        // change the caller's list, and the caller's list does not change this one.
        _presentedItems = new List<TrialItemView>(presentedItems);

        OpenCourtRecord(viewToOpen, forcePresent, allowPresent, multiplePresent);
    }

    /// <summary>
    /// Shows Evidence Window and Triggers Update Window to show all Evidence
    /// </summary>
    public void ShowEvidenceWindow() {
        UpdateTrialItems();

        // Enable window
        ActivateEvidenceView();
        // The window itself is activated after its page is chosen, so it becomes visible already
        // showing that page.
        gameObject.SetActive(true);
        _activeView = EvidenceView.gameObject;
    }

    /// <summary>
    /// Shows Suspects Window and Triggers Update Window to show all Suspects
    /// </summary>
    public void ShowSuspectsWindow() {
        UpdateTrialItems();

        // Enable window
        ActivateSuspectsView();
        gameObject.SetActive(true);
        _activeView = SuspectsView.gameObject;
    }

    /// <summary>
    /// Activates the Timeline View, disables other views
    /// </summary>
    public void ShowTimelineWindow() {
        UpdateTrialItems();
        // Enable window
        ActivateTimelineView();
        gameObject.SetActive(true);
        _activeView = TimelineView;
    }

    /// <summary>
    /// Force closes the Trial Record
    /// </summary>
    public void CloseCourtRecord() {
        // The guard makes closing an inactive window do nothing, so the presented list is only
        // cleared when the window was actually open.
        if (gameObject.activeSelf) {
            ClearSelection();
            _presentedItems.Clear();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates any TrialItemViews under the EvidenceView or SusepctView (either or!)
    /// </summary>
    private void UpdateTrialItems() {
        // See which trial items are visible and update them
        EvidenceView.UpdateTrialItems(this);
        // Both views are refreshed on every page switch, not just the one being shown.
        SuspectsView.UpdateTrialItems(this);
    }

    /// <summary>
    /// Selects a particular item in the view to display more information about that item and can be presented
    /// </summary>
    /// <param name="selectedItem"></param>
    public void SelectItem(TrialItemView selectedItem) {
        _selectedItem = selectedItem;
        // Load up the evidence presentation menu with the selected evidence
        if (selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Evidence) {
            SelectObjectEvidenceBG.SetActive(true);
            SelectObjectSuspectBG.SetActive(false);
            SelectItemViewSuspectImage.gameObject.SetActive(false);

            SelectItemViewEvidenceImage.gameObject.SetActive(true);
            // The large image reuses the sprite of the list item's icon, so it matches what is
            // shown in the list.
            SelectItemViewEvidenceImage.sprite = selectedItem.Icon.sprite;
        } else if (selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Suspect) {
            SelectObjectEvidenceBG.SetActive(false);
            SelectObjectSuspectBG.SetActive(true);
            SelectItemViewEvidenceImage.gameObject.SetActive(false);

            SelectItemViewSuspectImage.gameObject.SetActive(true);
            SelectItemViewSuspectImage.sprite = selectedItem.Icon.sprite;
        }

        SelectItemText.text = _selectedItem.ItemData.GetDescriptionText();
        SelectItemTitle.text = _selectedItem.ItemData.TitleText;
        SelectItemView.SetActive(true);

        // Update Button States
        UpdateButtonStates();
    }

    /// <summary>
    /// Clears the Selected Item Display Area
    /// </summary>
    public void ClearSelection() {
        _selectedItem = null;
        SelectItemView.SetActive(false);

        // Update Button States
        UpdateButtonStates();
    }

    /// <summary>
    /// Method run when the left pager is pressed
    /// </summary>
    public void OnSelectItemLeftArrowClick() {
        // Get the item to the left of this one in the same container as a new selection item for right box
        if (_selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Evidence) {
            // This needs a selection. The arrows are only shown while an item is selected.
            SelectItem(EvidenceView.GetPrevItem(_selectedItem));
        } else if (_selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Suspect) {
            SelectItem(SuspectsView.GetPrevItem(_selectedItem));
        }
    }

    /// <summary>
    /// Method run when the right pager is pressed
    /// </summary>
    public void OnSelectItemRightArrowClick() {
        // Get the item to the right of this one in the same container as a new selection item for left box
        if (_selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Evidence) {
            SelectItem(EvidenceView.GetNextItem(_selectedItem));
        } else if (_selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Suspect) {
            SelectItem(SuspectsView.GetNextItem(_selectedItem));
        }
    }

    /// <summary>
    /// "Presents" the selected evidence by closing the court record and showing either correct/incorrect results.
    /// </summary>
    public void OnPresentButtonClick() {
        // The data is captured first because ClearSelection below sets _selectedItem to null.
        TrialItemData presentedItemData = _selectedItem.ItemData;
        bool isDone = true;

        if (!_multiplePresent) {
            // Single present deselects and closes in one step. The outcome is still reported below
            // with isDone left true.
            ClearSelection();
            if (AdventureCore.SceneManager.instance.TrialManager != null) {
                AdventureCore.SceneManager.instance.TrialManager.ClearCourtRecordWasOpen();
            }
            CloseCourtRecord();
        } else {
            // Add to presented items and then close or stay open
            _selectedItem.DisableButton();
            _presentedItems.Add(_selectedItem);

            // Close out record if after 2 presents
            ClearSelection();
            // A second present completes the pair. CloseCourtRecord then clears the presented list
            // along with the selection.
            if (_presentedItems.Count > 1) {
                // Disable prompt
                MultiSelectPrompt.gameObject.SetActive(false);
                CloseCourtRecord();
            } else {
                // Sse another and deselect
                MultiSelectPrompt.text = "Select Another!";
                MultiSelectPrompt.gameObject.SetActive(true);
                // After only the first of two picks, the window stays open and the outcome is
                // reported as not done.
                isDone = false;
            }
        }

        AdventureCore.SceneManager.instance.TrialManager.DoTrialItemPresentOutcome(presentedItemData, isDone);
    }

    /// <summary>
    /// Handles when the TrialWindow is to close
    /// 
    /// 
    /// If an item is selected when clicked then the item is deselected and nothing happens
    /// If an item is not selected when clicked then the window closes
    /// </summary>
    public void OnCloseButtonClick() {
        // If an item is selected, the first close click only deselects. A second click closes the
        // window.
        if (_selectedItem != null) {
            ClearSelection(); 
            return;
        }
        if (AdventureCore.SceneManager.instance.TrialManager != null) {
            AdventureCore.SceneManager.instance.TrialManager.ClearCourtRecordWasOpen();
        }
        CloseCourtRecord();
    }

    /// <summary>
    /// Asks for a Trial Message to be printed
    /// - only works on present screen
    /// </summary>
    public void OnHintButtonClick() {
        if (AdventureCore.SceneManager.instance.TrialManager != null) {
            // The current page and flags are handed over before closing, so the record can be
            // reopened the same way after the hint.
            AdventureCore.SceneManager.instance.TrialManager.SetCourtRecordWasOpen(_lastViewOpen, _forcePresent, _allowPresent, _multiplePresent);
            CloseCourtRecord();

            AdventureCore.SceneManager.instance.TrialManager.OnHintButtonClick();
        }
    }

    /// <summary>
    /// Activates the EvidenceView and deactivates the Suspect View
    /// </summary>
    private void ActivateEvidenceView() {
        // Only the highlight for the active page is enabled. Each Activate method sets all three
        // so no stale highlight remains.
        EvidenceViewHighlight.enabled = true;  // HACK
        SuspectsViewHighlight.enabled = false; // HACK
        TimelineViewHighlight.enabled = false; // HACK

        EvidenceView.gameObject.SetActive(true);
        SuspectsView.gameObject.SetActive(false);
        TimelineView.SetActive(false);
    }

    /// <summary>
    /// Activates the Suspect View and deactivates the Evidence View
    /// </summary>
    private void ActivateSuspectsView() {
        EvidenceViewHighlight.enabled = false;  // HACK
        SuspectsViewHighlight.enabled = true; // HACK
        TimelineViewHighlight.enabled = false; // HACK

        EvidenceView.gameObject.SetActive(false);
        SuspectsView.gameObject.SetActive(true);
        TimelineView.SetActive(false);
    }

    /// <summary>
    /// Activates the Timeline View and deactives both other views
    /// </summary>
    private void ActivateTimelineView() {
        EvidenceViewHighlight.enabled = false;  // HACK
        SuspectsViewHighlight.enabled = false; // HACK
        TimelineViewHighlight.enabled = true; // HACK

        EvidenceView.gameObject.SetActive(false);
        SuspectsView.gameObject.SetActive(false);
        TimelineView.SetActive(true);
    }

    /// <summary>
    /// Updates the Button states based on what the current overall state is
    /// - Updates the Present Button status (based on selected evidence and the current evidence + suspect data)
    /// - Keeps the 3 View Buttons disabled if in a forced Present state where only presenting is allowed.
    /// </summary>
    private void UpdateButtonStates() {
        if (_forcePresent) {
            EvidenceViewButton.interactable = false;
            SuspectsViewButton.interactable = false;
            TimelineViewButton.interactable = false;
            CloseButton.gameObject.SetActive(false);
            CloseButtonClickCatcher.gameObject.SetActive(false);
        } else {
            EvidenceViewButton.interactable = true;
            SuspectsViewButton.interactable = true;
            TimelineViewButton.interactable = true;
            CloseButton.gameObject.SetActive(true);
            CloseButtonClickCatcher.gameObject.SetActive(true);
        }

        // Update Present Button
        if (_selectedItem != null) {
            PresentButton.gameObject.SetActive(true);
            bool isPresentable = _selectedItem.ItemData.CanBePresented();
            // An item already presented in this round can't be presented again, even if its data
            // allows it.
            if (_presentedItems.Contains(_selectedItem)) {
                isPresentable = false;
            }

            if (_allowPresent) {
                EvidenceViewButton.interactable = false;
                SuspectsViewButton.interactable = false;
                TimelineViewButton.interactable = false;

                if (isPresentable) {
                    PresentButton.interactable = true;
                } else {
                    PresentButton.interactable = false;
                }
            } else {
                EvidenceViewButton.interactable = true;
                SuspectsViewButton.interactable = true;
                TimelineViewButton.interactable = true;
                PresentButton.interactable = false;
            }
        } else {
            // Deactivate all buttons
            if (!_forcePresent) {
                EvidenceViewButton.interactable = true;
                SuspectsViewButton.interactable = true;
                TimelineViewButton.interactable = true;
            }
            PresentButton.gameObject.SetActive(false);
        }

        // Update Item Navigation
        if (_selectedItem != null) {
            // Navigate by click
            if (_selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Evidence) {
                // GetPrevItem returns the same item at the start of the list, and that hides the
                // arrow. GetNextItem works the same way at the end.
                if (EvidenceView.GetPrevItem(_selectedItem) == _selectedItem) {
                    SelectItemLeftArrow.gameObject.SetActive(false);
                } else {
                    SelectItemLeftArrow.gameObject.SetActive(true);
                }

                if (EvidenceView.GetNextItem(_selectedItem) == _selectedItem) {
                    SelectItemRightArrow.gameObject.SetActive(false);
                } else {
                    SelectItemRightArrow.gameObject.SetActive(true);
                }
            } else if (_selectedItem.ItemData.ItemType == TrialItemData.TrialItemType.Suspect) {
                if (SuspectsView.GetPrevItem(_selectedItem) == _selectedItem) {
                    SelectItemLeftArrow.gameObject.SetActive(false);
                } else {
                    SelectItemLeftArrow.gameObject.SetActive(true);
                }

                if (SuspectsView.GetNextItem(_selectedItem) == _selectedItem) {
                    SelectItemRightArrow.gameObject.SetActive(false);
                } else {
                    SelectItemRightArrow.gameObject.SetActive(true);
                }
            }


            // Enabled Arrow if there's another suspect in the direction we care about - or...
            // Disabled Arrow if the suspect is current one at the far end
            CloseButton.gameObject.SetActive(true);
            CloseButtonClickCatcher.gameObject.SetActive(true);
        }
    }
}
