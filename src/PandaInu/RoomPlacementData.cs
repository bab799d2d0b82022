/*
 * Serializable placement entry for a room, pairing a room placement number with position, rotation
 * and scale; each property reads and writes its backing field.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[System.Serializable]
	public class RoomPlacementData
	{
		/// <summary>
		/// ルームプレースメントの番号
		/// 0: 野原シーン
		/// </summary>
		public int RoomPlacementNumber
		{
			get
			{
				return this.roomPlacementNumber;
			}
			set
			{
				this.roomPlacementNumber = value;
			}
		}

		/// <summary>
		/// Defaults to 0, which the summary names as the field scene, so an unset entry selects it.
		/// </summary>
		[SerializeField]
		private int roomPlacementNumber;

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
		/// Defaults to zero, like position and rotation.
		/// </summary>
		[SerializeField]
		private Vector3 scale = Vector3.zero;
	}
}
