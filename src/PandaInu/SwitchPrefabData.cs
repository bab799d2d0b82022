/*
 * One switchable prefab: an Inspector reference plus a Resources name.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[Serializable]
	public class SwitchPrefabData
	{
		public GameObject prefab;
		public string prefabName = string.Empty;
	}
}
