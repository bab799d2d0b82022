/*
 * Serializable save form of WordBallData: production type and texture index as ints, and the
 * production amount as a string instead of BigInteger.
 */
using System.Numerics;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// ワードボールの生成数などのデータ
	/// </summary>
	[System.Serializable]
	public class SaveWordBallData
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

		public string Production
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

		/// <summary>
		/// Defaults to "0", matching WordBallData's zero production, since Unity cannot serialize
		/// the BigInteger form.
		/// </summary>
		[SerializeField]
		private string production = "0";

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
