/*
 * Runtime play statistics: tap count, tap and total production, and the best hold, per-tap and
 * per-unit-time production peaks. These are held as BigInteger so they can grow past 64-bit
 * limits, plus a start date as a long. SaveRecordData has a matching property for each value, with
 * the BigInteger ones stored as strings.
 */
using System.Numerics;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	public class RecordData
	{
		/// <summary>
		/// 累計タップ数
		/// </summary>
		public BigInteger TapCount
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
		/// Each BigInteger starts at 0 through its initializer, matching the "0" defaults in
		/// SaveRecordData.
		/// </summary>
		private BigInteger tapCount = 0;

		/// <summary>
		/// 累計タップでの累計生産量
		/// </summary>
		public BigInteger TapProduction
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

		private BigInteger tapProduction = 0;

		/// <summary>
		/// 累積生産量
		/// </summary>
		public BigInteger TotalProduction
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

		private BigInteger totalProduction = 0;

		/// <summary>
		/// 単位時間最高累計生産量（長押し時用）
		/// </summary>
		public BigInteger BestHoldProduction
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

		private BigInteger bestHoldProduction = 0;

		/// <summary>
		/// タップ単発最高生産量
		/// </summary>
		public BigInteger TapPointPerOne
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

		private BigInteger tapPointPerOne = 0;

		/// <summary>
		/// 単位時間生産量最高値
		/// </summary>
		public BigInteger AutoPointPerOne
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

		private BigInteger autoPointPerOne = 0;

		/// <summary>
		/// 全ユーザーからの開始日時
		/// </summary>
		public long StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				startDate = value;
			}
		}

		/// <summary>
		/// A long with no unit or epoch fixed by this class; it defaults to 0.
		/// </summary>
		private long startDate;
	}
}
