using System.ComponentModel.Composition;
using System.Reactive.Concurrency;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Gives the schedulers reactive code runs on, and measures elapsed time.
    /// </summary>
    [InheritedExport]
    public interface ISchedulerHelper
    {
        IScheduler UIScheduler { get; }

        IScheduler TimerScheduler { get; }

        ITimeMeasure StartTimeMeasure();
    }
}
