/*
 * Editor-creatable asset holding the tutorial's sprites as a single array.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [Serializable]
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/TutorialSpriteData ")]
    public class TutorialSpriteData : ScriptableObject
    {
        public Sprite[] tutorialSprites;
    }
}
