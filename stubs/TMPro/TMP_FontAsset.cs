// Stand-in for TextMesh Pro's TMPro.TMP_FontAsset: a named font asset; derives straight from UnityEngine.Object so data JSON can name it.
namespace TMPro
{
    /// <summary>
    /// A font asset. Data assets name it; the loader makes a blank one with that name.
    /// </summary>
    public class TMP_FontAsset : UnityEngine.Object
    {
    }
}
