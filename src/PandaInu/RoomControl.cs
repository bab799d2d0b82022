/*
 * Rebuilds the room view from saved placement data. It moves, rotates and scales the target
 * transform, then picks the room sprite, either a custom one held by GameData or a preset, and
 * shows or hides the rearrange helpers.
 */
using UnityEngine;
using UniRx;

namespace TelvaBex.PandaInu
{
    public class RoomControl : MonoBehaviour
    {
        [SerializeField] GameObject[] hideObjects = null;
        [SerializeField] Transform rearrangParent = null;
        [SerializeField] BoxCollider2D tapArea = null;
        [SerializeField] SpriteRenderer roomSprite = null;
        [SerializeField] Transform targetTransfrom = null;
        [SerializeField] RoomSpriteData roomSpriteData = null;

        static readonly int defaultWidth = 720;
        static readonly int defaultHeight = 1280;

        public Transform RearrangParent { get { return rearrangParent; } }

        /// <summary>
        /// A negative placement number selects the custom sprite from GameData; zero or more
        /// indexes the preset sprites in roomSpriteData.
        /// </summary>
        public void RoomRemake()
        {
            targetTransfrom.position = GameData.Instance.RoomPlacementData.Position;
            targetTransfrom.rotation = Quaternion.Euler(GameData.Instance.RoomPlacementData.EulerAngle);
            targetTransfrom.localScale = GameData.Instance.RoomPlacementData.Scale;

            // カスタム
            int index = GameData.Instance.RoomPlacementData.RoomPlacementNumber;
            if (index < 0)
            {
                Sprite sprite = GameData.Instance.RoomSprite;

                // たまにnullになんねん
                if (sprite != null)
                {
                    // The custom sprite is scaled from its texture and the stored origin scale
                    // rather than using the plain origin scale.
                    roomSprite.transform.localScale = Utility.CalcRoomOriginReSize(GameData.Instance.RoomTexture, GameData.Instance.Storage.roomOriginScale, index);
                    roomSprite.sprite = sprite;
                }
                // リセット
                else
                {
                    // Without a custom sprite, the saved placement is reset to preset 0, so later
                    // rebuilds take the preset path.
                    GameData.Instance.RoomPlacementData.RoomPlacementNumber = 0;
                    roomSprite.transform.localScale = GameData.Instance.Storage.roomOriginScale;
                    roomSprite.sprite = roomSpriteData.roomSprites[0].roomSprite;
                }
            }
            // 通常
            else
            {
                roomSprite.transform.localScale = GameData.Instance.Storage.roomOriginScale;
                roomSprite.sprite = roomSpriteData.roomSprites[index].roomSprite;
            }
        }

        /// <summary>
        /// Turns the tap area and every hidden object on or off together.
        /// </summary>
        public void SwhichRearrangObjects(bool isShow)
        {
            tapArea.enabled = isShow;
            for (int i = 0; i < hideObjects.Length; i++)
            {
                hideObjects[i].SetActive(isShow);
            }
        }

        void Start()
        {
            // The room is rebuilt one frame late, after every Start of this frame has run.
            UniRx.Observable.NextFrame().Subscribe(_ =>
           {
               RoomRemake();
           }).AddTo(this);
        }
    }
}
