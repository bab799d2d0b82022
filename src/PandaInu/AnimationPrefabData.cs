/*
 * ScriptableObject asset that groups the character and friend prefab lists with the tap and
 * special switchable prefab lists.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	[CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/AnimationPrefabData")]
	public class AnimationPrefabData : ScriptableObject
	{
		public CharaPrefabData[] charaData;
		public CharaPrefabData[] friendData;
		public SwitchPrefabListData charaTapData;
		public SwitchPrefabListData specialData;
	}
}
