// Stand-in for Google Mobile Ads' RewardBasedVideoAd (GoogleMobileAds.Api): loads at once; a shown video raises opening, rewarded and closed in that order.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The one rewarded video of the app. The viewer watches each shown video to the end, so
    /// every show rewards. The instance, with its subscribers, is replaced when the engine resets.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool isLoaded;

        static RewardBasedVideoAd()
        {
            EngineHost.Resetting += () => instance = null;
        }

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<Reward> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            isLoaded = true;
        }

        public bool IsLoaded()
        {
            return isLoaded;
        }

        /// <summary>
        /// Plays the loaded video; it must be loaded again before the next show.
        /// </summary>
        public void Show()
        {
            if (!isLoaded)
            {
                return;
            }
            isLoaded = false;
            var reward = new Reward { Type = "Reward", Amount = 1 };
            Console.WriteLine("[ad] reward video opened");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Console.WriteLine("[ad] reward video rewarded " + reward.Amount + " " + reward.Type);
            OnAdRewarded?.Invoke(this, reward);
            Console.WriteLine("[ad] reward video closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
