// Stand-in for Google Mobile Ads' BannerView (GoogleMobileAds.Api): loads at once and prints "[ad] banner ... shown" or "hidden".
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A banner at a fixed place; hidden until <see cref="Show"/>.
    /// </summary>
    public class BannerView
    {
        private readonly AdSize adSize;
        private readonly AdPosition position;
        private bool isLoaded;
        private bool isShown;

        public BannerView(AdSize adSize, AdPosition position)
        {
            this.adSize = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            isLoaded = true;
        }

        public void Show()
        {
            if (isLoaded && !isShown)
            {
                isShown = true;
                Console.WriteLine("[ad] banner " + adSize + " " + position + " shown");
            }
        }

        public void Hide()
        {
            if (isShown)
            {
                isShown = false;
                Console.WriteLine("[ad] banner " + adSize + " " + position + " hidden");
            }
        }

        public void Destroy()
        {
            Hide();
            isLoaded = false;
        }
    }
}
