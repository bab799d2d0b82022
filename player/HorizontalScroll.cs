using UnityEngine;
using UnityEngine.EventSystems;

namespace PandaInu.Player
{
    /// <summary>
    /// What a horizontal ScrollRect on a prefab's swipe area does for the game: a drag moves the content
    /// sideways with the finger (the story and how-to pages read the content's position on release).
    /// </summary>
    public class HorizontalScroll : MonoBehaviour, IDragHandler
    {
        [SerializeField] private RectTransform content = null;

        public void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition += new Vector2(eventData.delta.x, 0f);
        }
    }
}
