/*
 * Holds one clothing item's state in two forms. ClothesData is for the UI: ownership, level and
 * the new badge are UniRx reactive properties that others can subscribe to. SaveClothesData is a
 * Unity-serializable form with plain fields. The save form keeps only ownership, level and the
 * three time values; production amounts, level-up costs and the animation index exist only in the
 * UI form, and nothing here converts between the two.
 */
using System.Numerics;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// UI表示用
	/// </summary>
	public class ClothesData
	{
		/// <summary>
		/// 持っているかどうか
		/// </summary>
		public ReactiveProperty<bool> Have
		{
			get
			{
				return this.have;
			}
			set
			{
				this.have = value;
			}
		}

		/// <summary>
		/// The setter replaces the whole ReactiveProperty, so subscriptions made on the previous
		/// instance stop receiving changes; assigning Value instead keeps them.
		/// </summary>
		private ReactiveProperty<bool> have = new ReactiveProperty<bool>();

		/// <summary>
		/// レベル
		/// </summary>
		public ReactiveProperty<int> Level
		{
			get
			{
				return this.level;
			}
			set
			{
				this.level = value;
			}
		}

		private ReactiveProperty<int> level = new ReactiveProperty<int>();

		/// <summary>
		/// レベルアップで必要な表示用ポイント
		/// </summary>
		public BigInteger LevelUpAmount
		{
			// BigInteger lets amounts exceed the long range; Unity's serializer does not handle
			// it, and the save form has no such field.
			get;
			set;
		}

		/// <summary>
		/// NewテキストUI用
		/// </summary>
		public ReactiveProperty<bool> IsNew
		{
			get
			{
				return this.isNew;
			}
			set
			{
				this.isNew = value;
			}
		}

		private ReactiveProperty<bool> isNew = new ReactiveProperty<bool>();

		/// <summary>
		/// バフがかかったときの到達値Amount
		/// </summary>
		public BigInteger LevelUpEffectedAmount
		{
			get;
			set;
		}

		/// <summary>
		/// 自動生産
		/// </summary>
		public BigInteger AutoProduction
		{
			get;
			set;
		}

		/// <summary>
		/// タップ生産
		/// </summary>
		public BigInteger TapProduction
		{
			get;
			set;
		}

		/// <summary>
		/// アニメーションのインデックス
		/// </summary>
		public int StartAnimIndex
		{
			get;
			set;
		}

		/// <summary>
		/// 装備時間
		/// </summary>
		public double LastSelectTime
		{
			get;
			set;
		}

		/// <summary>
		/// レベルアップ開始時間
		/// </summary>
		public double LevelUpStartTime
		{
			get;
			set;
		}

		/// <summary>
		/// レベルアップ時間(秒)
		/// </summary>
		public double LevelUpDeliveryTime
		{
			get;
			set;
		}

		/// <summary>
		/// Explicitly zeroes every plain property; the reactive ones already start at false or 0
		/// from their field initializers.
		/// </summary>
		public ClothesData()
		{
			LevelUpAmount = 0;
			LevelUpEffectedAmount = 0;
			AutoProduction = 0;
			TapProduction = 0;
			StartAnimIndex = 0;
			LastSelectTime = 0;
			LevelUpStartTime = 0;
			LevelUpDeliveryTime = 0;
		}
	}

	/// <summary>
	/// セーブ
	/// </summary>
	[System.Serializable]
	public class SaveClothesData
	{
		/// <summary>
		/// 持っているかどうか
		/// </summary>
		public bool Have
		{
			get
			{
				return this.have;
			}
			set
			{
				this.have = value;
			}
		}

		/// <summary>
		/// Private fields carry SerializeField so Unity's serializer stores them while callers go
		/// through the properties.
		/// </summary>
		[SerializeField]
		private bool have;

		/// <summary>
		/// レベル
		/// </summary>
		public int Level
		{
			get
			{
				return this.level;
			}
			set
			{
				this.level = value;
			}
		}

		[SerializeField]
		private int level;

		/// <summary>
		/// 装備時間
		/// </summary>
		public double LastSelectTime
		{
			get
			{
				return this.lastSelectTime;
			}
			set
			{
				this.lastSelectTime = value;
			}
		}

		[SerializeField]
		private double lastSelectTime;

		/// <summary>
		/// レベルアップ開始時間
		/// </summary>
		public double LevelUpStartTime
		{
			get
			{
				return this.levelUpStartTime;
			}
			set
			{
				this.levelUpStartTime = value;
			}
		}

		[SerializeField]
		private double levelUpStartTime;

		/// <summary>
		/// レベルアップ時間(秒)
		/// </summary>
		public double LevelUpDeliveryTime
		{
			get
			{
				return this.levelUpDeliveryTime;
			}
			set
			{
				this.levelUpDeliveryTime = value;
			}
		}

		[SerializeField]
		private double levelUpDeliveryTime;
	}
}
