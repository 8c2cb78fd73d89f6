/*
 * Supplies Rx schedulers: one for the thread the shared instance was built on, the default
 * scheduler for timers, and a freshly started time measure.
 */
using System.ComponentModel.Composition;
using System.Reactive.Concurrency;
using System.Threading;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Gives the scheduler of the thread it was created on (the UI thread) and the timer scheduler.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SchedulerHelper : ISchedulerHelper
    {
        private readonly IScheduler uiScheduler;

        public SchedulerHelper()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            // The context is captured at construction. With none on this thread, work scheduled on
            // UIScheduler runs on the calling thread instead.
            this.uiScheduler = context != null ? (IScheduler)new SynchronizationContextScheduler(context) : CurrentThreadScheduler.Instance;
        }

        public IScheduler UIScheduler
        {
            get { return this.uiScheduler; }
        }

        public IScheduler TimerScheduler
        {
            get { return DefaultScheduler.Instance; }
        }

        public ITimeMeasure StartTimeMeasure()
        {
            // Each call returns a new measure whose stopwatch is already running.
            return new TimeMeasure();
        }
    }
}
