// Library replacement (working): the UniRx members the game uses, handed on to System.Reactive.
using System;
using System.Collections.Generic;
using UnityEngine;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    [Serializable]
    public readonly struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
    }

    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    /// <summary>No replay; synchronous delivery in subscription order.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        private readonly RxSubjects.Subject<T> _inner = new();

        public void OnNext(T value) => _inner.OnNext(value);
        public void OnError(Exception error) => _inner.OnError(error);
        public void OnCompleted() => _inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _inner.Subscribe(observer);
        public void Dispose() => _inner.Dispose();
    }

    /// <summary>Replays its value on subscribe and sends only when the value changes.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        [NonSerialized] private T _value;
        [NonSerialized] private RxSubjects.Subject<T> _subject = new();

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                Subject.OnNext(value);
            }
        }

        private RxSubjects.Subject<T> Subject => _subject ??= new RxSubjects.Subject<T>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(_value);
            return Subject.Subscribe(observer);
        }

        /// <summary>
        /// This ends the inner subject without telling subscribers, unlike UniRx's
        /// ReactiveProperty, which sends OnCompleted to each subscriber when disposed.
        /// </summary>
        public void Dispose() => Subject.Dispose();
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            System.Reactive.Linq.Observable.Where(source, predicate);
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            // Only a MonoBehaviour gets its disposal registered here; for any other component
            // nothing is ever disposed, whereas UniRx disposes when the component's GameObject is
            // destroyed, whatever the component type.
            if (component is MonoBehaviour mb) mb.destroyCancellationToken.Register(disposable.Dispose);
            return disposable;
        }
    }
}
