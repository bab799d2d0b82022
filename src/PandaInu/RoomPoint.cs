/*
 * Setters for a room placement marker: its room sprite, tap point visibility, world transform and
 * the room origin's scale. SetTransform takes Euler angles and converts them to a rotation.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class RoomPoint : MonoBehaviour
    {
        [SerializeField] GameObject tapPoint = null;
        [SerializeField] Transform roomOrigin = null;
        [SerializeField] SpriteRenderer roomSprite = null;

        public void SetRoomSprite(Sprite sprite)
        {
            roomSprite.sprite = sprite;
        }

        public void SetEnableTapPoint(bool enable)
        {
            tapPoint.SetActive(enable);
        }

        public void SetTransform(Vector3 pos, Vector3 euler, Vector3 scale)
        {
            transform.position = pos;
            transform.rotation = Quaternion.Euler(euler);
            transform.localScale = scale;
        }

        public void SetRoomOriginScale(Vector3 scale)
        {
            roomOrigin.localScale = scale;
        }
    }
}
