/*
 * Serializable placement slot for a friend: which friend number occupies it, whether it is in use,
 * its transform values and its sorting layer number. Each property reads and writes its backing
 * field directly.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[System.Serializable]
	public class FriendPlacementData
	{
		/// <summary>
		/// フレンド番号
		/// </summary>
		public int FriendNumber
		{
			get
			{
				return this.friendNumber;
			}
			set
			{
				this.friendNumber = value;
			}
		}

		/// <summary>
		/// Defaults to -1, outside the range of a zero-based array index, while isUse starts false.
		/// </summary>
		[SerializeField]
		private int friendNumber = -1;

		/// <summary>
		/// 使用しているかどうか
		/// </summary>
		public bool IsUse
		{
			get
			{
				return this.isUse;
			}
			set
			{
				this.isUse = value;
			}
		}

		[SerializeField]
		private bool isUse;

		/// <summary>
		/// ポジション
		/// </summary>
		public Vector3 Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		[SerializeField]
		private Vector3 position = Vector3.zero;

		/// <summary>
		/// 角度
		/// </summary>
		public Vector3 EulerAngle
		{
			get
			{
				return this.eulerAngle;
			}
			set
			{
				this.eulerAngle = value;
			}
		}
		[SerializeField]
		private Vector3 eulerAngle = Vector3.zero;

		/// <summary>
		/// スケール
		/// </summary>
		public Vector3 Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}

		/// <summary>
		/// Defaults to Vector3.zero, as in the other placement classes, not Vector3.one.
		/// </summary>
		[SerializeField]
		private Vector3 scale = Vector3.zero;

		/// <summary>
		/// フレンドソートレイヤーの番号
		/// </summary>
		public int SortingLayerNumber
		{
			get
			{
				return this.sortingLayerNumber;
			}
			set
			{
				this.sortingLayerNumber = value;
			}
		}

		[SerializeField]
		private int sortingLayerNumber;
	}
}
