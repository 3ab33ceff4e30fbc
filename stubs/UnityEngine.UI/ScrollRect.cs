// Stand-in for Unity's UnityEngine.UI ScrollRect: holds the content it scrolls; nothing moves.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }
    }
}
