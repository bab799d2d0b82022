/*
 * Inspector entry for one idle animation prefab, with its selection weight and unlock flag.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[Serializable]
	public class CharaIdlePrefabData
	{
		public GameObject idlePrefabs;

		[Tooltip("アニメーション切り替えの重み")]
		public int switchingRatio = 10;

		public string prefabName = string.Empty;

		public bool unlock;

		public string GetDebugPrefabName()
		{
			// Strips seven leading characters from the assigned prefab's name, or from prefabName
			// when none is assigned.
			return (idlePrefabs != null ? idlePrefabs.name : prefabName).Substring(7);
		}
	}
}
