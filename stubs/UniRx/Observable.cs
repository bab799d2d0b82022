// Stand-in for UniRx's UniRx.Observable: the operators the game calls, handed on to System.Reactive, and the frame and time sources on engine frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using SystemObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Stream operators under UniRx's names. Time and frame sources count the engine's frames and
    /// its scaled time, step in the frame loop and never use another thread.
    /// </summary>
    public static class Observable
    {
        #region Operators (System.Reactive)

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => SystemObservable.Where(source, predicate);

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => SystemObservable.Select(source, selector);

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => SystemObservable.Skip(source, count);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => SystemObservable.Take(source, count);

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => SystemObservable.TakeUntil(source, other);

        /// <summary>The first value that matches, then completion (UniRx's First does not block).</summary>
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => SystemObservable.FirstAsync(source, predicate);

        /// <summary>Pairs the n-th values of every source into one list.</summary>
        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => SystemObservable.Zip(sources);

        #endregion

        #region Frame and time sources (engine)

        /// <summary>One value in the next frame, then completion.</summary>
        public static IObservable<Unit> NextFrame()
        {
            return SystemObservable.Select(TimerFrame(1), _ => Unit.Default);
        }

        /// <summary>0 once <paramref name="dueTimeFrameCount"/> frames have run, then completion.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return SystemObservable.Create<long>(observer =>
            {
                int frames = 0;
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    if (++frames < dueTimeFrameCount)
                    {
                        return true;
                    }
                    observer.OnNext(0L);
                    observer.OnCompleted();
                    return false;
                });
            });
        }

        /// <summary>0 in the first frame at which <paramref name="dueTime"/> of scaled engine time has passed, then completion.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return SystemObservable.Create<long>(observer =>
            {
                double elapsed = 0d;
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    elapsed += Time.deltaTime;
                    if (elapsed < dueTime.TotalSeconds)
                    {
                        return true;
                    }
                    observer.OnNext(0L);
                    observer.OnCompleted();
                    return false;
                });
            });
        }

        /// <summary>
        /// 0, 1, 2... each <paramref name="period"/> of scaled engine time, at most one a frame;
        /// time left over counts towards the next value.
        /// </summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return SystemObservable.Create<long>(observer =>
            {
                double elapsed = 0d;
                long count = 0L;
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    elapsed += Time.deltaTime;
                    if (elapsed >= period.TotalSeconds)
                    {
                        elapsed -= period.TotalSeconds;
                        observer.OnNext(count++);
                    }
                    return true;
                });
            });
        }

        /// <summary>0, 1, 2... once every frame.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return SystemObservable.Create<long>(observer =>
            {
                long count = 0L;
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    observer.OnNext(count++);
                    return true;
                });
            });
        }

        /// <summary>
        /// Runs the coroutine on the dispatcher when subscribed; sends a value when it ends (or at
        /// each yield if <paramref name="publishEveryYield"/>), then completes. Disposing stops it.
        /// </summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return SystemObservable.Create<Unit>(observer =>
            {
                var dispatcher = MainThreadDispatcher.GetInstance();
                var running = dispatcher.StartCoroutine(RunCoroutine(coroutine(), observer, publishEveryYield));
                return Disposable.Create(() =>
                {
                    if (running != null && dispatcher != null)
                    {
                        dispatcher.StopCoroutine(running);
                    }
                });
            });
        }

        private static IEnumerator RunCoroutine(IEnumerator routine, IObserver<Unit> observer, bool publishEveryYield)
        {
            while (routine.MoveNext())
            {
                if (publishEveryYield)
                {
                    observer.OnNext(Unit.Default);
                }
                yield return routine.Current;
            }
            if (!publishEveryYield)
            {
                observer.OnNext(Unit.Default);
            }
            observer.OnCompleted();
        }

        #endregion
    }
}
