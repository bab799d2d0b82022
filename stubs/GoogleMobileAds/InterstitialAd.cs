// Stand-in for Google Mobile Ads' InterstitialAd (GoogleMobileAds.Api): loads at once; a shown ad prints and raises opening and closed.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A full-screen ad; <see cref="Show"/> opens it and the viewer closes it at once. One load
    /// shows once.
    /// </summary>
    public class InterstitialAd
    {
        private bool isLoaded;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            isLoaded = true;
        }

        public bool IsLoaded()
        {
            return isLoaded;
        }

        public void Show()
        {
            if (!isLoaded)
            {
                return;
            }
            isLoaded = false;
            Console.WriteLine("[ad] interstitial opened");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Console.WriteLine("[ad] interstitial closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            isLoaded = false;
        }
    }
}
