// Stand-in for UnityEngine.UI (Unity UI): Dropdown keeps its options and selected index and fires onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only options, value and onValueChanged are kept. Unity's Dropdown also has captions,
    /// AddOptions and SetValueWithoutNotify, and nothing is shown or refreshed here.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

        /// <summary>Index of the selected option, clamped to the options.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int newValue = Math.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (m_Value == newValue)
                    return;
                m_Value = newValue;
                m_OnValueChanged.Invoke(newValue);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
