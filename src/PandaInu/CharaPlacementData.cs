/*
 * Serializable transform values for placing a character, plus a toggle for a second character and
 * a sorting layer number; each property reads and writes its backing field directly.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[System.Serializable]
	public class CharaPlacementData
	{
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
		/// Defaults to Vector3.zero rather than one, so an entry left unset in the Inspector yields
		/// a zero scale if applied.
		/// </summary>
		[SerializeField]
		private Vector3 scale = Vector3.zero;

		/// <summary>
		/// キャラ02の有効無効
		/// </summary>
		public bool IsChara02Enabled
		{
			get
			{
				return this.isChara02Enabled;
			}
			set
			{
				this.isChara02Enabled = value;
			}
		}

		/// <summary>
		/// Defaults to true, unlike the other values, so new entries start with it enabled.
		/// </summary>
		[SerializeField]
		private bool isChara02Enabled = true;

		/// <summary>
		/// キャラソートレイヤーの番号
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
