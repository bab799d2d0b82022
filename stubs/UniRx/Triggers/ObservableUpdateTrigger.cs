// Stand-in for UniRx's UniRx.Triggers.ObservableUpdateTrigger and the UpdateAsObservable extension.
using System;
using UnityEngine;
using SystemObservable = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    /// <summary>Sends a value in each of its Update calls, so only while its GameObject is active and it is enabled.</summary>
    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        private Subject<Unit> update;

        private void Update()
        {
            update?.OnNext(Unit.Default);
        }

        public IObservable<Unit> UpdateAsObservable()
        {
            return GetStream(ref update);
        }
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>A value each frame the component's GameObject updates (an update trigger is added to it on demand).</summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null)
            {
                return SystemObservable.Empty<Unit>();
            }
            return GetOrAddComponent<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        private static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
