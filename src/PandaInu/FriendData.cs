using System.Numerics;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// UI表示用
	/// </summary>
	public class FriendData
	{
		/// <summary>
		/// ショップのアイテムのデータ更新リクエスト
		/// </summary>
		public ReactiveProperty<bool> IsRequestShopItemUpdate
		{
			get
			{
				return this.isRequestShopItemUpdate;
			}
			set
			{
				this.isRequestShopItemUpdate = value;
			}
		}

		/// <summary>
		/// Subscriptions bind to this instance, so replacing it through the setter leaves existing
		/// subscribers watching the old one.
		/// </summary>
		private ReactiveProperty<bool> isRequestShopItemUpdate = new ReactiveProperty<bool>();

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

		private ReactiveProperty<bool> have = new ReactiveProperty<bool>();

		/// <summary>
		/// NewテキストUI用
		/// </summary>
		public ReactiveProperty<bool> IsNew
		{
			get
			{
				return isNew;
			}
			set
			{
				isNew = value;
			}
		}

		private ReactiveProperty<bool> isNew = new ReactiveProperty<bool>();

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
			get;
			set;
		}

		/// <summary>
		/// バフがかかったときの到達値Amount
		/// </summary>
		public BigInteger LevelUpEffectedAmount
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
		/// 次レベルアップ開始時間
		/// </summary>
		public double LevelUpCreateTime
		{
			get;
			set;
		}

		/// <summary>
		/// 効果内容
		/// </summary>
		public Effect FriendEffect
		{
			get;
			set;
		}

		/// <summary>
		/// 効果倍率
		/// </summary>
		public float EffectRate
		{
			get;
			set;
		}

		/// <summary>
		/// ショップ画面のNew追加ダイアログを表示済みかどうか
		/// </summary>
		public bool IsShowedNewDialog
		{
			// Runtime only: not part of SaveFriendData, so it resets to false on every load.
			get;
			set;
		}

		/// <summary>
		/// The effect defaults to None with a zero rate, so a friend without set data changes
		/// nothing.
		/// </summary>
		public FriendData()
		{
			LevelUpAmount = 0;
			LevelUpEffectedAmount = 0;
			LevelUpStartTime = 0;
			LevelUpCreateTime = 0;
			FriendEffect = Effect.None;
			EffectRate = 0;
			IsShowedNewDialog = false;
		}

		/// <summary>
		/// Save data and tables may store these as integers, so insert new members only at the end.
		/// </summary>
		public enum Effect
		{
			/// <summary>
			/// なし
			/// </summary>
			None,

			/// <summary>
			/// 自動生産
			/// </summary>
			AutoProduction,

			/// <summary>
			/// タップ生産
			/// </summary>
			TapProduction,

			/// <summary>
			/// ブースト
			/// </summary>
			Boost,

			/// <summary>
			/// 服入手
			/// </summary>
			ClothesLevelUp,

			/// <summary>
			/// フレンド入手
			/// </summary>
			FriendLevelUp,

			/// <summary>
			/// もう好き！を自動生産
			/// </summary>
			DreamProduction,

			/// <summary>
			/// もう好き！のタップ出現率UP
			/// </summary>
			DreamTapAppearRateUp
		}
	}

	/// <summary>
	/// セーブ
	/// </summary>
	[System.Serializable]
	public class SaveFriendData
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
		/// 次レベルアップ開始時間
		/// </summary>
		public double LevelUpCreateTime
		{
			get
			{
				return this.levelUpCreateTime;
			}
			set
			{
				this.levelUpCreateTime = value;
			}
		}

		[SerializeField]
		private double levelUpCreateTime;
	}
}
