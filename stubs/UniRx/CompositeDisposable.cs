// Stand-in for UniRx's UniRx.CompositeDisposable: a group of subscriptions disposed together (System.Reactive's inside).
using System;

namespace UniRx
{
    /// <summary>
    /// Holds subscriptions. Clear disposes them and keeps the group usable; Dispose disposes them
    /// and every one added afterwards at once.
    /// </summary>
    public sealed class CompositeDisposable : IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item)
        {
            inner.Add(item);
        }

        public void Clear()
        {
            inner.Clear();
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
