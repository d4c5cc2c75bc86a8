// Stand-in for Unity's UnityEngine.UI.InputField (the engine is not available here): the text with its character
// limit and events, shown in its text component. There is no keyboard focus: the host types with TypeText.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";
        private CanvasRenderer m_CaretRenderer;

        public Text textComponent;
        public int characterLimit;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>
        /// Never invoked in this stub; Unity's InputField raises onEndEdit when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit)
                {
                    value = value.Substring(0, characterLimit);
                }
                if (value == m_Text)
                {
                    return;
                }
                m_Text = value;
                if (textComponent != null)
                {
                    textComponent.text = value;
                }
                onValueChanged.Invoke(value);
            }
        }

        // As Unity's InputField does when it is first drawn: the caret object "<name> Input Caret", first beside the text.
        private void LateUpdate()
        {
            if (m_CaretRenderer == null && textComponent != null)
            {
                GameObject caret = new GameObject(transform.name + " Input Caret");
                caret.AddComponent<RectTransform>();
                caret.transform.SetParent(textComponent.transform.parent, false);
                caret.transform.SetAsFirstSibling();
                m_CaretRenderer = caret.AddComponent<CanvasRenderer>();
            }
        }

        // Focus for typing is the EventSystem's selection here.
        public void ActivateInputField()
        {
            Select();
        }

        // Host stand-in: the player types these characters at the end of the text.
        public void TypeText(string typed)
        {
            if (IsInteractable())
            {
                text = m_Text + typed;
            }
        }
    }
}
