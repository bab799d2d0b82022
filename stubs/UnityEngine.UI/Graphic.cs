// Stand-in for Unity's UnityEngine.UI.Graphic: the base of drawn UI elements; holds colour and raycast flag, draws nothing.
namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the UI elements that would be drawn (Image, Text, TextMeshPro texts).
    /// </summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        /// <summary>Tint of the element.</summary>
        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>Whether the element would catch pointer rays.</summary>
        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }
}
