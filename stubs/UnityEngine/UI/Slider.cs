// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar (the engine is not available here): clamped values, the slider's with a change event.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity, Slider never rounds to whole numbers, and Scrollbar has no size and raises no
    /// change event.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (clamped == m_Value)
            {
                return;
            }
            m_Value = clamped;
            onValueChanged.Invoke(clamped);
        }
    }

    public class Scrollbar : Selectable
    {
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
