using System;
using System.Reactive.Linq;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Filtering operators for observables.
    /// </summary>
    public static class ObservableFilterExtensions
    {
        /// <summary>
        /// The first value that satisfies the predicate, then completion.
        /// </summary>
        public static IObservable<T> TakeFirst<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return source.Where(predicate).Take(1);
        }
    }
}
