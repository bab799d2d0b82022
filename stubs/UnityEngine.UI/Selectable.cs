// Stand-in for Unity's UnityEngine.UI.Selectable: base of interactive UI controls; catches pointer presses as Unity's does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of interactive controls. Like Unity's, it handles pointer down, up, enter and exit
    /// (there only to change how the control looks, so here they do nothing), which stops
    /// those events from going on to a parent.
    /// </summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool m_Interactable = true;

        /// <summary>True when the control is active, enabled and interactable.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && isActiveAndEnabled;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
