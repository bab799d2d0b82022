/*
 * Unity-serializable save form of RecordData with the same property names. The BigInteger
 * statistics are held as strings, since Unity's serializer has no BigInteger support, while the
 * start date stays a long that Unity stores natively.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[System.Serializable]
	public class SaveRecordData
	{
		/// <summary>
		/// 累計タップ数
		/// </summary>
		public string TapCount
		{
			get
			{
				return this.tapCount;
			}
			set
			{
				this.tapCount = value;
			}
		}

		/// <summary>
		/// Each string field defaults to "0", matching RecordData's zero initial values, so a fresh
		/// record holds numeric text rather than an empty string.
		/// </summary>
		[SerializeField]
		private string tapCount = "0";

		/// <summary>
		/// 累計タップでの累計生産量
		/// </summary>
		public string TapProduction
		{
			get
			{
				return this.tapProduction;
			}
			set
			{
				this.tapProduction = value;
			}
		}
		
		[SerializeField]
		private string tapProduction = "0";

		/// <summary>
		/// 累積生産量
		/// </summary>
		public string TotalProduction
		{
			get
			{
				return this.totalProduction;
			}
			set
			{
				this.totalProduction = value;
			}
		}

		[SerializeField]
		private string totalProduction = "0";

		/// <summary>
		/// 単位時間最高累計生産量（長押し時用）
		/// </summary>
		public string BestHoldProduction
		{
			get
			{
				return this.bestHoldProduction;
			}
			set
			{
				this.bestHoldProduction = value;
			}
		}

		[SerializeField]
		private string bestHoldProduction = "0";

		
		/// <summary>
		/// タップ単発最高生産量
		/// </summary>
		public string TapPointPerOne
		{
			get
			{
				return this.tapPointPerOne;
			}
			set
			{
				this.tapPointPerOne = value;
			}
		}

		[SerializeField]
		private string tapPointPerOne = "0";

		
		/// <summary>
		/// 単位時間生産量最高値
		/// </summary>
		public string  AutoPointPerOne
		{
			get
			{
				return this.autoPointPerOne;
			}
			set
			{
				this.autoPointPerOne = value;
			}
		}

		[SerializeField]
		private string  autoPointPerOne = "0";

		/// <summary>
		/// 全ユーザーからの開始日時
		/// </summary>
		public long StartDate
		{
			get
			{
				return this.startDate;
			}
			set
			{
				this.startDate = value;
			}
		}

		/// <summary>
		/// Needs no text form, because Unity serializes long fields directly.
		/// </summary>
		[SerializeField]
		private long startDate;
	}
}
