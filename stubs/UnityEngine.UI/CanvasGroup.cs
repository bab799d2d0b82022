// Stand-in for Unity's UnityEngine.CanvasGroup: holds the group alpha of a UI subtree.
namespace UnityEngine
{
    /// <summary>
    /// Fades a UI element and its children as one.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        /// <summary>Opacity of the group, kept between 0 and 1.</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
