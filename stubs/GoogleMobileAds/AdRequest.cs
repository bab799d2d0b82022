// Stand-in for Google Mobile Ads' request and layout types (GoogleMobileAds.Api): AdRequest, AdSize, AdPosition, Reward.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A request for an ad; the stand-in's ads need no targeting, so it carries nothing.
    /// </summary>
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>
    /// Size of a banner in density-independent pixels.
    /// </summary>
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }

    /// <summary>
    /// Where a banner sits on the screen.
    /// </summary>
    public enum AdPosition
    {
        Bottom,
        Center,
    }

    /// <summary>
    /// What a rewarded video grants.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }
}
