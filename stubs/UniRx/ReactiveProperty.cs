// Stand-in for UniRx's UniRx.ReactiveProperty<T>: a value that sends itself on subscribe and each change after.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// A value to watch. A subscriber first gets the current value, then every new one; setting
    /// the value it already has sends nothing.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly BehaviorSubject<T> subject;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            subject = new BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get { return subject.Value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(subject.Value, value))
                {
                    subject.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }

        /// <summary>The current value's text ("null" when it is null).</summary>
        public override string ToString()
        {
            T value = subject.Value;
            return value == null ? "null" : value.ToString();
        }
    }
}
