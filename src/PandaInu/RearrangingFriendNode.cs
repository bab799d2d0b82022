/*
 * One entry in the character list of the rearranging screen. It shows a sprite and switches three
 * overlay images on or off: the selection frame, a cover and a placement icon. Each switch sets
 * the Image's enabled flag, which hides its drawing while the object stays active. Callers
 * register the click action and drive every state; the node keeps nothing besides its serialized
 * references.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 配置でのキャラクター選択ノード
    /// </summary>
    public class RearrangingFriendNode : MonoBehaviour
    {
        /// <summary>キャラクター画像</summary>
        [SerializeField]
        Image friendImage = null;

        /// <summary>選択中の際に出るSprite</summary>
        [SerializeField]
        Image selectFrame = null;

        /// <summary>非表示にしたときに出るSprite</summary>
        [SerializeField]
        Image notSelectCover = null;

        /// <summary>配置していないときに出すアイコン</summary>
        [SerializeField]
        Image prefabCheckIcon = null;

        /// <summary>キャラクターの選択ボタン</summary>
        [SerializeField]
        ExpansionButton selectButton = null;

        /// <summary>
        /// Exposes the frame Image itself, the form that
        /// RearrangingSystemSupporter.SelectFrameFadeAnimation takes.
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
        /// selectButtonのアクティブのオンオフ
        /// </summary>
        /// <param name="isEnable">アクティブの値</param>
        public void SetEnableSelectButton(bool isEnable)
        {
            // Sets the button's TriggerEnabled flag and leaves the registered action in place.
            selectButton.TriggerEnabled = isEnable;
        }

        /// <summary>
        /// 画像のセット
        /// </summary>
        /// <param name="sprite">画像</param>
        public void SetFriendImage(Sprite sprite)
        {
            friendImage.sprite = sprite;
        }

        /// <summary>
        /// selectFrameの表示非表示
        /// </summary>
        /// <param name="enable">表示非表示</param>
        public void SetEnableSelectFrame(bool enable)
        {
            // Disabling only the Image keeps the frame object and its tweens alive while it is
            // invisible.
            selectFrame.enabled = enable;
        }

        /// <summary>
        /// notSelectCoverの表示非表示
        /// </summary>
        /// <param name="enable">表示非表示</param>
        public void SetEnableNotSelectCover(bool enable)
        {
            notSelectCover.enabled = enable;
        }

        /// <summary>
        /// prefabCheckIconの表示非表示
        /// </summary>
        /// <param name="enable">表示非表示</param>
        public void SetEnablePrefabCheckIcon(bool enable)
        {
            // Shown when the character has not been placed.
            prefabCheckIcon.enabled = enable;
        }

        #endregion
    }
}
