/*
 * Offers a rewarded video in a dialog. The watch button asks GoogleAdsUtility to show the ad, and
 * the other button just closes the dialog. Initialize stores the reward callback and hooks the
 * shared RewardBasedVideoAd events. A granted reward resets the interstitial count and then runs
 * the callback. Closing the ad closes the dialog, and OnDestroy unhooks both handlers.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
	public class AdRewardControl : DialogueBase
	{
		[SerializeField]
		private ExpansionButton watchVideoButton;			// 動画視聴するボタン
		[SerializeField]
		private ExpansionButton notWatchVideoButton;		// 動画視聴しないボタン

		// 広告視聴報酬の処理保持用
		private Action rewardComplete;

        public void Initialize(Action rewardAction)
        {
			// 広告視聴報酬処理を保持
			rewardComplete = rewardAction;

			notWatchVideoButton.AddListener(() => CloseDialogue());
			watchVideoButton.AddListener(() => SingletonMonoBehaviour<GoogleAdsUtility>.Instance.ShowVideoReward());

			// These are events on a shared singleton, so each Initialize call adds another pair of
			// handlers, which stay attached until OnDestroy removes them.
			RewardBasedVideoAd.Instance.OnAdRewarded += this.GetReward;
			RewardBasedVideoAd.Instance.OnAdClosed += this.CloseReward;
		}

        private void OnDestroy()
        {
			RewardBasedVideoAd.Instance.OnAdRewarded -= this.GetReward;
			RewardBasedVideoAd.Instance.OnAdClosed -= this.CloseReward;
        }

        // 広告視聴終了時
        private void GetReward(object sender, EventArgs args)
		{
			SingletonMonoBehaviour<GameData>.Instance.InterstitialCountReset();
            // 報酬処理を実行する
            this.rewardComplete();
		}

		// 広告視聴を閉じた時
		private void CloseReward(object sender, EventArgs args)
		{
			this.CloseDialogue();
		}
	}
}
