// Plain stand-in for the maker's native ad wrapper: prints "[ad] native ad shown" or "hidden".
using System;

namespace TelvaBex.MobileUtility
{
    /// <summary>
    /// The native ad under the menus: shown and refreshing while a menu is open, hidden and
    /// stopped as it closes.
    /// </summary>
    public class IMobileUtility : SingletonMonoBehaviour<IMobileUtility>
    {
        public void EnableNativeAd(bool enable)
        {
            Console.WriteLine("[ad] native ad " + (enable ? "shown" : "hidden"));
        }

        /// <summary>
        /// The stand-in's ad has no content to refresh.
        /// </summary>
        public void ResumeAdRefreshAction()
        {
        }

        public void StopAdRefreshAction()
        {
        }
    }
}
