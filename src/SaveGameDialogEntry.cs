using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
    // An individual SaveGameDialog Entry, taking its variables from SaveManager

    public class SaveGameDialogEntry : MonoBehaviour
    {

        public SaveManager.SavedFileData EntryInfo;
        [SerializeField] private Text saveSlotText;
        [SerializeField] private Text _label;                   // Directly assigned text component for this entry
        [SerializeField] private Text _TimeText;
        [SerializeField] private Image _previewImage;
        [SerializeField] private Toggle _toggle;

        /// <summary>
        /// A missing slot text reads as empty and ignores writes; the other properties need their
        /// references set.
        /// </summary>
        public string SaveSlotText { get { return saveSlotText != null ? saveSlotText.text : ""; } set { if (saveSlotText == null) { return; } saveSlotText.text = value; } }
        /// <summary>
        /// Setting Text also renames the GameObject to "Entry: " followed by the value.
        /// </summary>
        public string Text { get { return _label.text; } set { _label.text = value; name = "Entry: " + value; } }
        public string TimeStamp { get { return _TimeText.text; } set { _TimeText.text = value; } }
        public Sprite PreviewImg { get { return _previewImage.sprite; } set { _previewImage.sprite = value; } }
        public Toggle Toggle { get { return _toggle; } }

        public void OnSelect()
        {
            // There is a new select like event for this SelectContainer-only event handling
            SendMessageUpwards("ScrollToTarget", this);

            // ColorBlock is a struct, so it is copied, changed and assigned back to take effect.
            ColorBlock cb = Toggle.colors;
            cb.normalColor = Color.white;
            Toggle.colors = cb;
        }

        /// <summary>
        /// Order matters: this entry must be recorded as highlighted before OnLoad runs so the load
        /// uses it.
        /// </summary>
        public void OnSubmit()
        {
            // Inform the SaveGameDialog that a new entry is the targeted one
            SendMessageUpwards("RecordHighlightedEntry");
            // Load that dialog
            SendMessageUpwards("OnLoad");
        }

        public void OnCancel()
        {
            SendMessageUpwards("ReturnToMainMenu");
        }
    }
}
