using DG.Tweening;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public partial class BoostModeControl
    {
        private static readonly int AdRewardBlinkCount = 3; // 広告報酬ボタンの点滅回数

        /// <summary>
        /// Blinks the ad reward buttons a few times when an ad boost becomes available.
        /// </summary>
        private void OnShowAdBoostChanged(bool isShowAdBoost)
        {
            BlinkAdReward(adRewardCanvasGroup);
            BlinkAdReward(adRewardRareCanvasGroup);
        }

        private void BlinkAdReward(CanvasGroup fadeCanvas)
        {
            fadeCanvas.alpha = 1.0f;
            Sequence sequence = DOTween.Sequence();
            sequence.SetEase(Ease.InOutQuad);
            sequence.SetLoops(AdRewardBlinkCount);
            sequence.Append(fadeCanvas.DOFade(0.0f, 0.25f));
            sequence.Append(fadeCanvas.DOFade(1.0f, 0.5f));
        }
    }
}
