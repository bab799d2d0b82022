// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions: the text alignments used.
namespace TMPro
{
    /// <summary>
    /// Where a text sits in its box.
    /// </summary>
    public enum TextAlignmentOptions
    {
        /// <summary>Top edge, left side (the default).</summary>
        TopLeft,

        /// <summary>Centred horizontally, on the middle of the line box vertically.</summary>
        Midline,
    }
}
