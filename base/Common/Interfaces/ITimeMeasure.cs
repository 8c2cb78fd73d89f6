using System;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Measures how long an operation has run, so a short one can be stretched to a minimum duration.
    /// </summary>
    public interface ITimeMeasure : IDisposable
    {
        void Pause();

        void Resume();

        Task EnsureTimePassed(TimeSpan minimumTime);

        Task EnsureMinimumLoadingTimePassed();
    }
}
