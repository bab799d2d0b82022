using System;
using UnityEngine;
using UniRx;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// One animation entry: prefab name, switching weight and unlock flag.
	/// </summary>
	[Serializable]
	public class AnimationData
	{
		/// <summary>
		/// プレハブ名
		/// </summary>
		public string PrefabName
		{
			get
			{
				return this.prefabName;
			}
			set
			{
				this.prefabName = value;
			}
		}

		[SerializeField]
		private string prefabName = string.Empty;

		/// <summary>
		/// アニメーションの切り替え確率
		/// </summary>
		public int SwitchingRation
		{
			get
			{
				return this.switchingRation;
			}
			set
			{
				this.switchingRation = value;
			}
		}

		/// <summary>
		/// Defaults to 0, which means the entry is never chosen in weighted selection.
		/// </summary>
		[SerializeField]
		private int switchingRation;

		/// <summary>
		/// アンロック
		/// </summary>
		public bool Unlock
		{
			get
			{
				return this.unlock;
			}
			set
			{
				this.unlock = value;
			}
		}

		[SerializeField]
		private bool unlock;
	}
}
