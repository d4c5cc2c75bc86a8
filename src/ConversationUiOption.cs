/*
 * Shows one selectable conversation choice: ShowOption stores the line and callback, sets the text
 * and color and activates the object, and OnChoiceClick hands the stored line back to that
 * callback, doing nothing if none was given.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class ConversationUiOption : MonoBehaviour
    {
        public TextMeshProUGUI Cue;
        public Image BackgroundImage;

        private ConversationLine _optionLine;
        private Action<ConversationLine> _onChoiceSelected;
        
        public void ShowOption(ConversationLine optionLine, Color textColor, Action<ConversationLine> OnChoiceSelected)
        {
            _optionLine = optionLine;
            Cue.text = optionLine.LineText;

            Cue.color = textColor;

            _onChoiceSelected = OnChoiceSelected;
            
            this.gameObject.SetActive(true);
        }

        public void HideOption()
        {
            this.gameObject.SetActive(false);
        }

        public void OnChoiceClick ()
        {
            if (_onChoiceSelected != null)
            {
                _onChoiceSelected(_optionLine);
            }
        }
    }
}
