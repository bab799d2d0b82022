// Stand-in for TextMesh Pro's TMPro.TMP_Text: holds the string, font, material, size and alignment of a text; lays out nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Base of the TextMesh Pro texts, for the canvas and for the world.
    /// </summary>
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private Material m_sharedMaterial;
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        /// <summary>The string shown.</summary>
        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        /// <summary>The font asset used.</summary>
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        /// <summary>The material shared with other texts of the same font.</summary>
        public Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; }
        }

        /// <summary>Point size of the text.</summary>
        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        /// <summary>How the text is aligned in its box.</summary>
        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }
    }
}
