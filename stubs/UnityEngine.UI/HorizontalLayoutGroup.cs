// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: holds the spacing between children; lays out nothing.
namespace UnityEngine.UI
{
    /// <summary>
    /// Places its children in a row.
    /// </summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        [SerializeField] private float m_Spacing;

        /// <summary>Space between neighbouring children.</summary>
        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }
}
