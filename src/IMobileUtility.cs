// Plain stand-in for the maker's native ad wrapper: prints "[ad] native ad shown" or "hidden" and keeps whether the ad refreshes.
using System;

namespace TelvaBex.MobileUtility
{
    /// <summary>
    /// The native ad under the menus: shown and refreshing while a menu is open, hidden and
    /// stopped as it closes.
    /// </summary>
    public class IMobileUtility : SingletonMonoBehaviour<IMobileUtility>
    {
        /// <summary>
        /// True while the native ad is on screen.
        /// </summary>
        public bool IsNativeAdShown { get; private set; }

        /// <summary>
        /// True while the native ad refreshes its content.
        /// </summary>
        public bool IsAdRefreshing { get; private set; }

        public void EnableNativeAd(bool enable)
        {
            if (IsNativeAdShown != enable)
            {
                IsNativeAdShown = enable;
                Console.WriteLine("[ad] native ad " + (enable ? "shown" : "hidden"));
            }
        }

        public void ResumeAdRefreshAction()
        {
            IsAdRefreshing = true;
        }

        public void StopAdRefreshAction()
        {
            IsAdRefreshing = false;
        }
    }
}
