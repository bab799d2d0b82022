// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: a TMP text on a UI canvas.
namespace TMPro
{
    /// <summary>
    /// A TextMesh Pro text drawn on a canvas.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
