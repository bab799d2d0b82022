using Anima2D;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// ファンタジーシーンで使用するデータ
	/// </summary>
	[CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/FantasyData")]
	public class FantasyData : ScriptableObject
	{
		/// <summary>
		/// 画面に表示するオブジェクト
		/// </summary>
		public SpriteMesh[] fantasySpriteMesh;
	}
}
