// Stand-in for Unity's UnityEngine.UI Selectable and Button: interactable state, the selected
// control, and Button.onClick (a tap is onClick.Invoke()). Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        // The control last selected (Select, or an input field taking focus); one at a time.
        private static Selectable s_Selected;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        // A control made in Unity's editor gets the Graphic on its own object as target, and a
        // button comes with an Image there; the stand-in does the same on first use.
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                    if (m_TargetGraphic == null)
                        m_TargetGraphic = gameObject.AddComponent<Image>();
                }
                return m_TargetGraphic as Image;
            }
            set => m_TargetGraphic = value;
        }

        internal static Selectable selected => s_Selected == null ? null : s_Selected;

        public virtual void Select()
        {
            s_Selected = this;
        }

        internal void Deselect()
        {
            if (ReferenceEquals(s_Selected, this))
                s_Selected = null;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }
}
