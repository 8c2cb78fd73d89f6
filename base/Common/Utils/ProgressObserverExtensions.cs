using System;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Progress of one part of a work split into equal parts, told as progress of the whole (0 to 1).
    /// </summary>
    public static class ProgressObserverExtensions
    {
        public static void NotifyProgress(this IObserver<double> progressObserver, double partProgress, int partIndex, int partCount)
        {
            progressObserver.OnNext((partIndex + partProgress) / partCount);
        }
    }
}
