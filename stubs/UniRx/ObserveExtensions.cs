// Stand-in for UniRx's UniRx.ObserveExtensions and FrameCountType: watching a value once a frame.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using SystemObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>The frame phase in which a watched value is read.</summary>
    public enum FrameCountType
    {
        Update,
    }

    public static class ObserveExtensions
    {
        /// <summary>
        /// Sends the selected value at once, then reads it once a frame and sends it each time it
        /// differs from the last one sent. Completes when the source is an engine object that has
        /// been destroyed.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update)
            where TSource : class
        {
            return SystemObservable.Create<TProperty>(observer =>
            {
                var engineObject = source as UnityEngine.Object;
                bool isEngineObject = !ReferenceEquals(engineObject, null);
                if (isEngineObject && engineObject == null)
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var comparer = EqualityComparer<TProperty>.Default;
                TProperty current = propertySelector(source);
                observer.OnNext(current);
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    if (isEngineObject && engineObject == null)
                    {
                        observer.OnCompleted();
                        return false;
                    }
                    TProperty next = propertySelector(source);
                    if (!comparer.Equals(current, next))
                    {
                        current = next;
                        observer.OnNext(next);
                    }
                    return true;
                });
            });
        }
    }
}
