// Stand-in for Unity's UnityEngine.UI.Selectable: base of interactive UI controls; catches pointer presses as Unity's does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of interactive controls. Like Unity's, it handles pointer down and up (there only to
    /// change how the control looks, so here they do nothing), which stops those events from
    /// going on to a parent.
    /// </summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>True when the control is active and enabled.</summary>
        public virtual bool IsInteractable()
        {
            return isActiveAndEnabled;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
