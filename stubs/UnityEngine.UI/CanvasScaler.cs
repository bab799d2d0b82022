// Stand-in for Unity's UnityEngine.UI.CanvasScaler: holds how the canvas matches the screen's width or height.
namespace UnityEngine.UI
{
    /// <summary>
    /// Scales a canvas to the screen.
    /// </summary>
    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight;

        /// <summary>0 matches the screen width, 1 the height.</summary>
        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = Mathf.Clamp01(value); }
        }
    }
}
