// Stand-in for the UniRx library: a small working Rx over System.IObservable with the members that src/
// calls. EveryUpdate ticks once a frame from the engine's frame loop; FromCoroutine runs the coroutine
// beside the component (so the component's StopCoroutine("…") does not stop it) and sends one Unit when
// it ends; AddTo ends a subscription with the component's GameObject.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer); }
    }

    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action onCompleted;
        public AnonymousObserver(Action<T> onNext, Action onCompleted = null)
        {
            this.onNext = onNext;
            this.onCompleted = onCompleted;
        }
        public void OnNext(T value) { onNext(value); }
        public void OnError(Exception error) { throw error; }
        public void OnCompleted() { if (onCompleted != null) onCompleted(); }
    }

    sealed class ActionDisposable : IDisposable
    {
        Action action;
        public ActionDisposable(Action action) { this.action = action; }
        public void Dispose()
        {
            Action a = action;
            action = null;
            if (a != null) a();
        }
    }

    public static class Observable
    {
        public static IObservable<long> EveryUpdate()
        {
            return new AnonymousObservable<long>(o => Engine.AddUpdateListener(o.OnNext));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(o => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                if (predicate(x)) o.OnNext(x);
            }, o.OnCompleted)));
        }

        /// <summary>The first value that matches, then completes and lets go of the source.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(o =>
            {
                bool done = false;
                IDisposable upstream = null;
                // No completion handler is passed to the source, so a source that completes before
                // any value matches makes this send nothing at all; UniRx's First sends an error
                // in that case instead.
                upstream = source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (done || !predicate(x)) return;
                    done = true;
                    if (upstream != null) upstream.Dispose();
                    o.OnNext(x);
                    o.OnCompleted();
                }));
                return new ActionDisposable(() => upstream.Dispose());
            });
        }

        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return new AnonymousObservable<Unit>(o =>
            {
                Coroutine running = Engine.StartCoroutine(null, null, Run(coroutine(), o));
                return new ActionDisposable(() => Engine.StopCoroutine(running));
            });
        }

        static IEnumerator Run(IEnumerator routine, IObserver<Unit> observer)
        {
            while (routine.MoveNext()) yield return routine.Current;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext));
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            Engine.OnDestroy(component.gameObject, disposable);
            return disposable;
        }
    }
}
