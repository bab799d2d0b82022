// Stand-in for Unity's UnityEngine.UI.Image: holds the sprite and fill amount of a UI image.
namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element showing a sprite.
    /// </summary>
    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        /// <summary>The sprite shown.</summary>
        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>How much of the image is filled, kept between 0 and 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
