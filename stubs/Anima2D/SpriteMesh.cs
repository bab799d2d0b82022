// Stand-in for Anima2D's SpriteMesh: a mesh asset, a named placeholder (no geometry).
namespace Anima2D
{
    /// <summary>A skinned sprite mesh asset; data files name it and get a blank placeholder.</summary>
    public class SpriteMesh : UnityEngine.Object
    {
    }
}
