// Stand-in for UniRx's UniRx.Triggers.ObservableTriggerBase: a component whose event streams complete when it is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Base of the trigger components: makes each stream on first request and completes them all on destroy.</summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        private List<Action> completions;

        /// <summary>The stream kept in <paramref name="subject"/>, made on first request.</summary>
        protected IObservable<T> GetStream<T>(ref Subject<T> subject)
        {
            if (subject == null)
            {
                subject = new Subject<T>();
                (completions ??= new List<Action>()).Add(subject.OnCompleted);
            }
            return subject;
        }

        private void OnDestroy()
        {
            if (completions != null)
            {
                foreach (var complete in completions.ToArray())
                {
                    complete();
                }
            }
        }
    }
}
