/*
 * One entry in the room list of the rearranging screen. It has a click action, a room sprite and a
 * selection frame toggled through the Image's enabled flag, with none of the friend node's cover
 * or icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 配置でのへや選択ノード
    /// </summary>
    public class RearrangingRoomNode : MonoBehaviour
    {
        /// <summary>へやの選択ボタン</summary>
        [SerializeField]
        ExpansionButton selectButton = null;

        /// <summary>へや画像</summary>
        [SerializeField]
        Image roomImage = null;

        /// <summary>選択中のみ出るSprite</summary>
        [SerializeField]
        Image selectFrame = null;

        /// <summary>
        /// Exposes the frame Image so it can be handed to the fade animation.
        /// </summary>
        public Image SelectFrame { get => selectFrame; }
        #region Public Method

        /// <summary>
        /// OnClickSelectButtonCharacterNode
        /// </summary>
        public void SetOnClickSelectButton(Action action)
        {
            // アクションの登録
            selectButton.AddListener(action);
        }

        /// <summary>
        /// 画像のセット
        /// </summary>
        /// <param name="sprite">画像</param>
        public void SetRoomImage(Sprite sprite)
        {
            // Replaces the shown sprite; nothing else on the node changes.
            roomImage.sprite = sprite;
        }

        /// <summary>
        /// selectFrameの表示非表示
        /// </summary>
        /// <param name="enable">表示非表示</param>
        public void SetEnableSelectFrame(bool enable)
        {
            selectFrame.enabled = enable;
        }

        #endregion
    }
}
