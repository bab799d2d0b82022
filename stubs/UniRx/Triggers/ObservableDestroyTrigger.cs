// Stand-in for UniRx's UniRx.Triggers.ObservableDestroyTrigger: disposes what AddTo gave it when its GameObject is destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Disposes the subscriptions given to it when its GameObject is destroyed. The engine sends
    /// OnDestroy only to components that woke up, so while its object has never been active it
    /// checks once a frame whether it has been destroyed.
    /// </summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly CompositeDisposable disposablesOnDestroy = new CompositeDisposable();

        [NonSerialized]
        private bool awoken;

        [NonSerialized]
        private bool watching;

        /// <summary>Disposes the item when this object is destroyed, or at once if it already was.</summary>
        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            disposablesOnDestroy.Add(disposable);
            if (!awoken && !watching)
            {
                watching = true;
                MainThreadDispatcher.EveryFrame(() =>
                {
                    if (this == null)
                    {
                        disposablesOnDestroy.Dispose();
                        return false;
                    }
                    return !awoken;
                });
            }
        }

        private void Awake()
        {
            awoken = true;
        }

        private void OnDestroy()
        {
            disposablesOnDestroy.Dispose();
        }
    }
}
