// Stand-in for Unity's UnityEngine.UI InputField: holds the text, raises onValueChanged when the
// text changes, and has focus between Select and losing selection. The host's
// typing focuses the field and sets text. Nothing is drawn.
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

        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public bool isFocused => ReferenceEquals(selected, this) && isActiveAndEnabled;

        private void OnDisable()
        {
            Deselect();
        }
    }
}
