/*
 * Editor-creatable asset that groups AnimationPackData assets into one array; GameDataStorage
 * refers to it through animationPackDataList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/AnimationPackDataList")]
    public class AnimationPackDataList : ScriptableObject
    {
        public AnimationPackData[] animationPackData;
    }
}
