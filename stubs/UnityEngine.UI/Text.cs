// Stand-in for Unity's UnityEngine.UI.Text: holds the string of a legacy UI text.
namespace UnityEngine.UI
{
    /// <summary>
    /// A legacy UI text element.
    /// </summary>
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        /// <summary>The string shown.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
