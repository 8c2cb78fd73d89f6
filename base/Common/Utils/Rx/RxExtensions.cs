using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace JalleRio.Windows.Common.Utils.Rx
{
    /// <summary>
    /// Observable operators the framework adds.
    /// </summary>
    public static class RxExtensions
    {
        /// <summary>
        /// The first value the predicate accepts; a TimeoutException when none comes within the timeout.
        /// </summary>
        public static IObservable<T> TakeFirstWithTimeout<T>(this IObservable<T> source, Func<T, bool> predicate, TimeSpan timeout, IScheduler scheduler)
        {
            return source.Where(predicate).Take(1).Timeout(timeout, scheduler);
        }
    }
}
