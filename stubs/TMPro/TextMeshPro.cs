// Stand-in for TextMesh Pro's TMPro.TextMeshPro: a TMP text placed in the world.
namespace TMPro
{
    /// <summary>
    /// A TextMesh Pro text drawn in the world by a mesh renderer.
    /// </summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
