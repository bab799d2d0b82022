/*
 * Serializable record of whether one story entry is owned, defaulting to false.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[System.Serializable]
	public class StoryData
	{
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
	}
}
