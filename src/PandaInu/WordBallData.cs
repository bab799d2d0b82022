/*
 * Runtime form of a word ball's production type, production amount and texture index, with the
 * amount as a BigInteger starting at 0; SaveWordBallData holds the same values with the amount as
 * a string.
 */
using System.Numerics;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// ワードボールの生成数などのデータ
	/// </summary>
	public class WordBallData
	{
		/// <summary>
		/// タップする対地か自動生産対象かどうか
		/// </summary>
		public int ProductionType
		{
			get
			{
				return this.productionType;
			}
			set
			{
				this.productionType = value;
			}
		}

		[SerializeField] 
		private int productionType;

		/// <summary>
		/// 生産数
		/// </summary>
		public BigInteger Production
		{
			get
			{
				return this.production;
			}
			set
			{
				this.production = value;
			}
		}
		[SerializeField]
		private BigInteger production = 0;

		/// <summary>
		/// 画像の差分インデックス
		/// </summary>
		public int TextureIndex
		{
			get
			{
				return this.textureIndex;
			}
			set
			{
				this.textureIndex = value;
			}
		}

		[SerializeField]
		private int textureIndex;
	}
}
