using System;
using System.Diagnostics;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Measures the time an operation has run (pauses excluded), so a short one can be stretched to a minimum duration.
    /// </summary>
    public class TimeMeasure : ITimeMeasure
    {
        /// <summary>
        /// The shortest time a loading indicator stays up, so it does not flash.
        /// </summary>
        public static readonly TimeSpan MinimumLoadingTime = TimeSpan.FromSeconds(1.5);

        private readonly Stopwatch stopwatch;

        public TimeMeasure()
        {
            this.stopwatch = Stopwatch.StartNew();
        }

        public void Pause()
        {
            this.stopwatch.Stop();
        }

        public void Resume()
        {
            this.stopwatch.Start();
        }

        public Task EnsureTimePassed(TimeSpan minimumTime)
        {
            TimeSpan remaining = minimumTime - this.stopwatch.Elapsed;
            if (remaining <= TimeSpan.Zero)
            {
                return Task.CompletedTask;
            }

            return Task.Delay(remaining);
        }

        public Task EnsureMinimumLoadingTimePassed()
        {
            return EnsureTimePassed(MinimumLoadingTime);
        }

        public void Dispose()
        {
            this.stopwatch.Stop();
        }
    }
}
