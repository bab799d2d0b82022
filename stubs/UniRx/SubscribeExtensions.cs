// Stand-in for UniRx's Subscribe extensions (UniRx.ObservableExtensions), handed on to System.Reactive.
using System;

/// <summary>
/// Subscribe with callbacks. It is declared in the global namespace on purpose: game files that
/// import only UniRx need it, and files that import both System and UniRx would otherwise find
/// System.Reactive's System.ObservableExtensions.Subscribe beside it and fail as ambiguous; C# looks
/// at the global namespace's own types before the imported namespaces.
/// </summary>
public static class UniRxSubscribeExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return ObservableExtensions.Subscribe(source, onNext);
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
    {
        return ObservableExtensions.Subscribe(source, onNext, onCompleted);
    }
}
