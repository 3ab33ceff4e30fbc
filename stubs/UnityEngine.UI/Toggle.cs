// Stand-in for Unity's UnityEngine.UI Toggle and ToggleGroup: isOn raises onValueChanged when it
// changes; toggles of one group that are active and enabled allow only one of them on. Nothing is
// drawn; a tap is isOn = !isOn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        // Toggles that have been enabled; a group's members are those pointing at it.
        private static readonly List<Toggle> s_Live = new List<Toggle>();

        public ToggleEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                Track();
                if (m_IsOn && InGroup())
                    m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                Track();
                if (InGroup())
                {
                    // The last toggle on in a group stays on (no group of the game allows all off).
                    if (!value && !m_Group.ActiveToggles().Any(t => t != this))
                        return;
                    m_IsOn = value;
                    if (value)
                        m_Group.NotifyToggleOn(this);
                }
                else
                {
                    m_IsOn = value;
                }
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        private bool InGroup()
        {
            return m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled;
        }

        private void Track()
        {
            if (!s_Live.Contains(this))
                s_Live.Add(this);
        }

        internal static IEnumerable<Toggle> Members(ToggleGroup group)
        {
            s_Live.RemoveAll(t => t == null);
            return s_Live.Where(t => t.m_Group == group && t.isActiveAndEnabled).ToList();
        }

        private void OnEnable()
        {
            Track();
            if (m_IsOn && InGroup())
                m_Group.NotifyToggleOn(this);
        }

        private void OnDestroy()
        {
            s_Live.Remove(this);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        // Turns the group's other toggles off, each raising its onValueChanged.
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Toggle.Members(this))
                if (t != toggle && t.isOn)
                    t.isOn = false;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return Toggle.Members(this).Where(t => t.isOn);
        }
    }
}
