namespace TelvaBex.PandaInu
{
	using UnityEngine;

    /// <summary>
    /// Per-group setup passed into the idle animations; the min and max bound the random delay,
    /// in seconds, between animation changes.
    /// </summary>
    [System.Serializable]
    public class AnimationInitializeData
    {
        public AnimationManager animationManager;
        public AnimationManager.ParentType parentType;

        public float animationChangeTimeMin;
        public float animationChangeTimeMax;

	}
}
