/*
 * Asset listing how-to entries; each [Serializable] HowtoSprite pairs a lower and an upper sprite,
 * so both can be edited in the Inspector.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TelvaBex.PandaInu.GameDataStorage;
namespace TelvaBex.PandaInu
{
    [Serializable]
    public class HowtoSprite
    {
        public Sprite lower;
        public Sprite upper;
    }

    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/HowtoSpriteData")]
    public class HowtoSpriteData : ScriptableObject
    {
        public HowtoSprite[] howtoSprites;

    }
}
