/*
 * Wraps an array of AnimationData entries and sets the unlock flag on each entry whose prefab name
 * matches a requested name.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// キャラクターが使うアニメーション専用のデータ
	/// </summary>
	[System.Serializable]
	public class CharaAnimationData
	{
		[SerializeField]
		private AnimationData[] animationData;

		/// <summary>
		/// AnimationDataを返す
		/// </summary>
		public AnimationData[] AnimationData
		{
			get
			{
				return this.animationData;
			}
			set
			{
				this.animationData = value;
			}
		}

		/// <summary>
		/// 指定されたアニメーションをアンロック状態にする
		/// </summary>
		public void UnlockAnimation(string animationName)
		{
			// Each entry whose name matches exactly (case-sensitive) is unlocked, so duplicate
			// names are all unlocked; a name that matches nothing changes nothing.
			for(int i = 0; i < animationData.Length;i++)
			{
				if(animationData[i].PrefabName == animationName)
				{
					animationData[i].Unlock = true;
				}
			}
		}
	}
}
