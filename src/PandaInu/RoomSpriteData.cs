/*
 * Asset listing background rooms; each [Serializable] RoomSprite pairs the room sprite with its
 * icon so both can be edited in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static TelvaBex.PandaInu.GameDataStorage;
namespace TelvaBex.PandaInu
{
    [Serializable]
    public class RoomSprite
    {
        public Sprite roomSprite;
        public Sprite roomSpriteIcon;
    }

    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/RoomSpriteData")]
    public class RoomSpriteData : ScriptableObject
    {
        public RoomSprite[] roomSprites;

    }
}
