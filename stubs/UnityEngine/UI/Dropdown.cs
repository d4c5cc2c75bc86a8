// Stand-in for Unity's UnityEngine.UI.Dropdown (the engine is not available here): the option list, the chosen
// index with its change event, and the caption text showing the chosen option; the list itself is never opened.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        /// <summary>
        /// Holds only text here; Unity's option data also carries an image.
        /// </summary>
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;

        public Text captionText;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> optionTexts)
        {
            foreach (string text in optionTexts)
            {
                options.Add(new OptionData(text));
            }
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value < options.Count ? options[m_Value].text : "";
            }
        }
    }
}
