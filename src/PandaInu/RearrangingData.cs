/*
 * Tuning asset for rearranging the room: scale limits for objects (0.1 to 0.7) and for the
 * background (0.5 to 2.0), dead zones and speeds for scaling and rotating, how far things may
 * leave the screen, and colors for editable and tab states.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/RearrangingData")]
    public class RearrangingData : ScriptableObject
    {
        [SerializeField, Tooltip("拡大できる最大値")]
        public float maxScale = 0.7f;
        [SerializeField, Tooltip("拡縮できる最小値")]
        public float minScale = 0.1f;
        [SerializeField, Tooltip("背景の拡大できる最大値")]
        public float roomMaxScale = 2.0f;
        [SerializeField, Tooltip("背景拡縮できる最小値")]
        public float roomMinScale = 0.5f;
        /// <summary>
        /// Per the tooltip, scale changes smaller than this buffer are ignored; rotateBuffer does
        /// the same for rotation.
        /// </summary>
        [SerializeField, Tooltip("拡縮時に小さい値を無視するための値")]
        public float scaleBuffer = 0.2f;
        [SerializeField, Tooltip("拡縮スピード")]
        public float scaleSpeed = 0.1f;

        [SerializeField, Tooltip("回転時に小さい値を無視するための値")]
        public float rotateBuffer = 0.2f;
        /// <summary>
        /// rotateSpeed 1.1 is eleven times scaleSpeed 0.1.
        /// </summary>
        [SerializeField, Tooltip("回転スピード")]
        public float rotateSpeed = 1.1f;

        //移動制限用
        [Range(0.1f, 1f),Tooltip("はみ出し具合")]
        public float screenOverRate = 0.5f;

        /// <summary>
        /// White when editable and black when not; the tab colors below use the same pair.
        /// </summary>
        [SerializeField,Tooltip("お部屋で編集できるときの色")]
        public Color canSelectColor = Color.white;
        [SerializeField, Tooltip("お部屋で編集出来ない時の色")]
        public Color canNotSelectColor = Color.black;

        [SerializeField, Tooltip("タブを選択しているときの色")]
        public Color canSelectTabColor = Color.white;
        [SerializeField, Tooltip("タブを選択していない時の色")]
        public Color canNotSelectTabColor = Color.black;
    }
}
