/*
 * Describes one character's list of idle prefabs and loads them either from Resources, when a root
 * path is set, or from Inspector references.
 */
using UnityEngine;
using System;

namespace TelvaBex.PandaInu
{
	[Serializable]
	public class CharaPrefabData
	{
		[SerializeField]
		private string listName = string.Empty;
		public string prefabRootPath = string.Empty;
		public CharaIdlePrefabData[] charaIdlePrefabData;

		/// <summary>
		/// 空かどうか？
		/// </summary>
		/// <returns></returns>
		public bool IsExistPrefab()
		{
			if (charaIdlePrefabData == null || charaIdlePrefabData.Length == 0)
			{
				return false;
			}
			var prefabData = charaIdlePrefabData[0];
			// Only the first entry is checked: the list counts as present unless that entry has
			// both an empty name and no assigned prefab.
			return !(prefabData.prefabName == string.Empty && prefabData.idlePrefabs == null);
		}

		/// <summary>
		/// Prefabをロードする。Resourcesルートが設定されていない場合はエディタ上で設定されているPrefabをそのまま使う。
		/// </summary>
		/// <returns></returns>
		public GameObject LoadPrefab(int index)
		{
			GameObject loadPrefab = null;
			//Resourcesルートが設定されている場合はResourcesす から設定する。
			if (prefabRootPath != string.Empty)
			{
				// Plain concatenation, so prefabRootPath must end with its own separator; a
				// missing asset makes Resources.Load return null.
				loadPrefab = Resources.Load<GameObject>(prefabRootPath + charaIdlePrefabData[index].prefabName);
			}
			//Resourcesルートが設定されていない場合はエディタから設定を読み込む。
			else if (charaIdlePrefabData[index].idlePrefabs != null)
			{
				loadPrefab = charaIdlePrefabData[index].idlePrefabs;
			}
			return loadPrefab;
		}
	}
}
