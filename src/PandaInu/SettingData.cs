/*
 * Serializable user settings with three on/off switches, for background music, sound effects and
 * notifications, all defaulting to true so a fresh settings object has everything enabled.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// 設定
	/// </summary>
	[System.Serializable]
	public class SettingData
	{
		/// <summary>
		/// BGM
		/// </summary>
		public bool EnableBGM
		{
			get
			{
				return this.enableBGM;
			}
			set
			{
				this.enableBGM = value;
			}
		}

		[SerializeField]
		private bool enableBGM = true;

		/// <summary>
		/// SE
		/// </summary>
		public bool EnableSE
		{
			get
			{
				return this.enableSE;
			}
			set
			{
				this.enableSE = value;
			}
		}

		[SerializeField]
		private bool enableSE = true;

		/// <summary>
		/// 告知
		/// </summary>
		public bool EnableNotification
		{
			get
			{
				return this.enableNotification;
			}
			set
			{
				this.enableNotification = value;
			}
		}

		[SerializeField]
		private bool enableNotification = true;
	}
}
