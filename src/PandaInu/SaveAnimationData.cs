/*
 * Serializable save form of an animation entry, keeping only its prefab name and unlock flag and
 * leaving out AnimationData's switching weight.
 */
using UnityEngine;
using System;

namespace TelvaBex.PandaInu
{
	[Serializable]
	public class SaveAnimationData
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
