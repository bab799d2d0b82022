/*
 * Connects six UI buttons to GoogleAdsUtility ad calls: show and hide a banner, show and hide a
 * rectangle banner, show an interstitial and show a video reward. Listeners are added once in
 * Start, so all six buttons must be assigned in the inspector, or Start throws at the first
 * missing one.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace TelvaBex
{
    public class TestAdmob : MonoBehaviour
    {
        [SerializeField]
        private Button showBannerButton;
        [SerializeField]
        private Button hideBannerButton;

        [SerializeField]
        private Button interstitialButton;

        [SerializeField]
        private Button videoRewardButton;

        [SerializeField]
        private Button showRectangleButton;
        [SerializeField]
        private Button hideRectangleButton;

        void Start()
        {
            // Each lambda only forwards to the matching method below; paired show and hide buttons
            // pass true or false to the same GoogleAdsUtility toggle.
            showBannerButton.onClick.AddListener(() => 
            { 
                ShowBanner(); 
            });
            hideBannerButton.onClick.AddListener(() =>
            {
                HideBanner();
            });

            interstitialButton.onClick.AddListener(() => 
            { 
                ShowInterstitial();
            });

            videoRewardButton.onClick.AddListener(() =>
            {
                ShowVideoReward();
            });

            showRectangleButton.onClick.AddListener(() =>
            {
                ShowRectangleBanner();
            });
            hideRectangleButton.onClick.AddListener(() =>
            {
                HideRectangleBanner();
            });
        }

        void ShowBanner()
        {
            GoogleAdsUtility.Instance.EnableBanner(true);
        }
        void HideBanner()
        {
            GoogleAdsUtility.Instance.EnableBanner(false);
        }

        void ShowInterstitial()
        {
            GoogleAdsUtility.Instance.ShowInterstitial();
        }

        void ShowVideoReward()
        {
            GoogleAdsUtility.Instance.ShowVideoReward();
        }

        void ShowRectangleBanner()
        {
            GoogleAdsUtility.Instance.EnableRectangleBanner(true);
        }
        void HideRectangleBanner()
        {
            GoogleAdsUtility.Instance.EnableRectangleBanner(false);
        }
    }
}
