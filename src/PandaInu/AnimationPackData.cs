/*
 * Editor-creatable asset that ties a list of animation names to one entry of
 * GameDataStorage.AddOn, which defaults to AnimationPack0001.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/AnimationPackData")]
    public class AnimationPackData : ScriptableObject
    {
        public string[] packAnimationNames;
        public GameDataStorage.AddOn addOnType = GameDataStorage.AddOn.AnimationPack0001;
    }
}
