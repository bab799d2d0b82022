/*
 * Holds a list entry's select frame, a second image and a button; callers toggle either image, add
 * a click handler, and use the exposed frame image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 配置隔離モーダルのキャラところのクラス
    /// </summary>
    public class RearrangingCharaNode : MonoBehaviour
    {
        [SerializeField]
        private Image selectFrame = default;

        [SerializeField]
        private Image umekitiImage = default;


        [SerializeField]
        private ExpansionButton selectButton = default;

        public Image SelectFrame => selectFrame;

        public void OnClickSelectButton(Action reset) => selectButton.AddListener(reset);

        public void SetEnableSelectFrame(bool enable) => selectFrame.enabled = enable;

        public void SetEnableUmekitiImage(bool enable) => umekitiImage.enabled = enable;
    }
}
