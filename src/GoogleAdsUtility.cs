// Plain stand-in for the maker's Google Mobile Ads wrapper: drives the GoogleMobileAds stand-in (banners, interstitial, rewarded video) and tracks which full-screen ad is up.
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// Loads the ads when it wakes, shows them on request and loads each full-screen ad again
    /// after it closes. The first instance survives scene loads.
    /// </summary>
    public class GoogleAdsUtility : SingletonMonoBehaviour<GoogleAdsUtility>
    {
        private BannerView banner;
        private BannerView rectangleBanner;
        private InterstitialAd interstitial;

        /// <summary>
        /// True while an interstitial is on screen.
        /// </summary>
        public bool IsShowingInterstital { get; private set; }

        /// <summary>
        /// True while a rewarded video is on screen.
        /// </summary>
        public bool IsShowingRewardVideo { get; private set; }

        /// <summary>
        /// Ads run only on the phone platforms.
        /// </summary>
        public bool IsValidPlatform()
        {
            return Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer;
        }

        public void EnableBanner(bool enable)
        {
            if (enable)
            {
                banner.Show();
            }
            else
            {
                banner.Hide();
            }
        }

        public void EnableRectangleBanner(bool enable)
        {
            if (enable)
            {
                rectangleBanner.Show();
            }
            else
            {
                rectangleBanner.Hide();
            }
        }

        public void ShowInterstitial()
        {
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
            }
        }

        public void ShowVideoReward()
        {
            if (RewardBasedVideoAd.Instance.IsLoaded())
            {
                RewardBasedVideoAd.Instance.Show();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (instance != this)
            {
                return;
            }

            banner = new BannerView(AdSize.Banner, AdPosition.Bottom);
            banner.LoadAd(new AdRequest.Builder().Build());
            rectangleBanner = new BannerView(AdSize.MediumRectangle, AdPosition.Center);
            rectangleBanner.LoadAd(new AdRequest.Builder().Build());

            interstitial = new InterstitialAd();
            interstitial.OnAdOpening += OnInterstitialOpening;
            interstitial.OnAdClosed += OnInterstitialClosed;
            interstitial.LoadAd(new AdRequest.Builder().Build());

            RewardBasedVideoAd.Instance.OnAdOpening += OnRewardVideoOpening;
            RewardBasedVideoAd.Instance.OnAdClosed += OnRewardVideoClosed;
            RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build());
        }

        private void OnDestroy()
        {
            if (instance != this)
            {
                return;
            }
            banner.Destroy();
            rectangleBanner.Destroy();
            interstitial.Destroy();
            RewardBasedVideoAd.Instance.OnAdOpening -= OnRewardVideoOpening;
            RewardBasedVideoAd.Instance.OnAdClosed -= OnRewardVideoClosed;
        }

        private void OnInterstitialOpening(object sender, EventArgs args)
        {
            IsShowingInterstital = true;
        }

        private void OnInterstitialClosed(object sender, EventArgs args)
        {
            IsShowingInterstital = false;
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        private void OnRewardVideoOpening(object sender, EventArgs args)
        {
            IsShowingRewardVideo = true;
        }

        private void OnRewardVideoClosed(object sender, EventArgs args)
        {
            IsShowingRewardVideo = false;
            RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build());
        }
    }
}
