/*
 * ScriptableObject asset holding Anima2D sprite meshes together with a path string for them.
 */
using UnityEngine;
using Anima2D;

namespace TelvaBex.PandaInu
{
	[CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/CharaSpriteMeshData")]
	public class CharaSpriteMeshData : ScriptableObject
	{
		public SpriteMesh[] spriteMeshes;
		public string spriteMeshPath = string.Empty;
	}
}
