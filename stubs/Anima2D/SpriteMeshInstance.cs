// Stand-in for Anima2D's SpriteMeshInstance: a renderer component that holds its mesh and color.
using UnityEngine;

namespace Anima2D
{
    /// <summary>Draws a <see cref="SpriteMesh"/>; here it only holds what it would draw.</summary>
    public class SpriteMeshInstance : MonoBehaviour
    {
        public SpriteMesh spriteMesh;
        public Color color = Color.white;
    }
}
