/*
 * Declares a component with no members, so adding it to a GameObject adds no behaviour; only the
 * region markers set out its layout.
 */
using UnityEngine;
using UniRx;
using UnityEngine.Networking;

namespace TelvaBex
{
    public class GoogleAnalyticsTracker : MonoBehaviour
    {
        #region Const / static / delegate
        #endregion // Const / static / delegate

        #region MonoBehaviour methods
        #endregion // MonoBehaviour methods

        #region Public methods
        #endregion // Public methods

        #region Private methods

        #endregion // Private methods
    } // class GoogleAnalyticsTracker
} // namespace TelvaBex
