/*
 * List of switchable prefabs, loaded from Resources by name when a root path is set and otherwise
 * taken from Inspector references.
 */
using UnityEngine;
using System;

namespace TelvaBex.PandaInu
{
	[Serializable]
	public class SwitchPrefabListData
	{
		public string prefabRootPath = string.Empty;
		public SwitchPrefabData[] prefabData;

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
				// When a root path is set, the Inspector reference is ignored even if the load
				// returns null; index must be within prefabData.
				loadPrefab = Resources.Load<GameObject>(prefabRootPath + prefabData[index].prefabName);
			}
			//Resourcesルートが設定されていない場合はエディタから設定を読み込む。
			else if(prefabData[index].prefab != null)
			{
				loadPrefab = prefabData[index].prefab;
			}
			return loadPrefab;
		}
	}
}
