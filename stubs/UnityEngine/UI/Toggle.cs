// Stand-in for Unity's UnityEngine.UI.Toggle and ToggleGroup (the engine is not available here).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity, there is no state graphic, no SetIsOnWithoutNotify and no submit handling, and
    /// a group never forces one toggle on when it is enabled.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (m_Group != null && m_IsOn && IsActive())
                {
                    m_Group.NotifyToggleOn(this, true);
                }
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    // Its toggles are the active, enabled Toggles whose group it is (Unity registers them when they are enabled).
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        private Toggle[] Toggles
        {
            get { return FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()).ToArray(); }
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // Unity throws when the toggle is not one of the group's toggles; this stub checks
            // nothing.
            foreach (Toggle other in Toggles)
            {
                if (other != toggle)
                {
                    other.Set(false, sendCallback);
                }
            }
        }

        internal bool AnyTogglesOn()
        {
            return Toggles.Any(t => t.isOn);
        }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool oldAllowSwitchOff = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle toggle in Toggles)
            {
                toggle.Set(false, sendCallback);
            }
            allowSwitchOff = oldAllowSwitchOff;
        }
    }
}
