/*
 * Uses a plain List of observers as a hand-made subject. Subscribing adds the observer to the list
 * while holding a lock on the list itself, and the returned disposable removes it under the same
 * lock. Each notification copies the list under that lock and then calls the observers outside it.
 * An observer may therefore subscribe or unsubscribe during a callback without changing who gets
 * the current value.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Lets a plain list of observers act as the subject of an IObservable.
    /// </summary>
    public static class ObserverListExtensions
    {
        public static void CallOnNexts<T>(this List<IObserver<T>> observers, T value)
        {
            IObserver<T>[] snapshot;
            lock (observers)
            {
                snapshot = observers.ToArray();
            }

            foreach (var observer in snapshot)
            {
                observer.OnNext(value);
            }
        }

        public static IDisposable SubscribeObserver<T>(this List<IObserver<T>> observers, IObserver<T> observer)
        {
            lock (observers)
            {
                // Duplicates are not checked: an observer added twice gets each value twice, and
                // one dispose removes only one entry.
                observers.Add(observer);
            }

            return Disposable.Create(() =>
            {
                lock (observers)
                {
                    observers.Remove(observer);
                }
            });
        }

        public static void CallOnErrors<T>(this List<IObserver<T>> observers, Exception error)
        {
            foreach (var observer in Snapshot(observers))
            {
                observer.OnError(error);
            }
        }

        public static void CallOnCompleted<T>(this List<IObserver<T>> observers)
        {
            foreach (var observer in Snapshot(observers))
            {
                observer.OnCompleted();
            }
        }

        private static IObserver<T>[] Snapshot<T>(List<IObserver<T>> observers)
        {
            lock (observers)
            {
                return observers.ToArray();
            }
        }
    }
}
