// Stand-in for UnityEngine.UI (Unity UI): Toggle fires onValueChanged when isOn changes; ToggleGroup keeps one toggle on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Toggle, there is no graphic or SetIsOnWithoutNotify: a change only updates
    /// isOn, applies the group rule and invokes onValueChanged.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                        m_Group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        private void OnEnable()
        {
            if (m_Group != null)
                m_Group.RegisterToggle(this);
        }

        private void OnDisable()
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
        }

        private void Set(bool value)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            // As Unity: inside an active group that does not allow switching off, the last toggle on stays on.
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    /// <summary>
    /// Unlike Unity's ToggleGroup, nothing turns a toggle on at start when none is on and
    /// allowSwitchOff is false.
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>Turns every other toggle of the group off.</summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            // Unity throws for a toggle outside the group; this stub does not check.
            foreach (var other in m_Toggles.ToArray())
            {
                if (other != toggle && other != null)
                    other.isOn = false;
            }
        }

        internal bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t != null && t.isOn);
        }

        internal bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
