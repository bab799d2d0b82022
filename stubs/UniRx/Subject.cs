// Stand-in for UniRx's UniRx.Subject<T>: a hot stream fed by OnNext, handed on to System.Reactive's subject.
using System;

namespace UniRx
{
    /// <summary>Both observer and stream: what it is told is sent on to its current subscribers.</summary>
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value)
        {
            inner.OnNext(value);
        }

        public void OnError(Exception error)
        {
            inner.OnError(error);
        }

        public void OnCompleted()
        {
            inner.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return inner.Subscribe(observer);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
