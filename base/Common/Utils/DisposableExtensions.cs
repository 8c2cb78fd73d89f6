/*
 * Disposes every non-null item of a sequence, in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Disposes many disposables at once.
    /// </summary>
    public static class DisposableExtensions
    {
        public static void DisposeAll(this IEnumerable<IDisposable> disposables)
        {
            foreach (var disposable in disposables)
            {
                // A throwing Dispose stops the loop, and later items stay undisposed.
                disposable?.Dispose();
            }
        }
    }
}
