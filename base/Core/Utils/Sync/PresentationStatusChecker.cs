/*
 * Start builds a timer-driven Rx pipeline. On each tick while online, it runs one check: first the
 * descriptors are merged with the account, then the command manager queues the syncs needed. The
 * subscription is kept in checks. Stop disposes it, and Start calls Stop first, so a second Start
 * replaces the timer rather than adding another.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// While online, takes the account's changes into the descriptors at each interval and queues the syncs
    /// they need; one check runs at a time.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PresentationStatusChecker : IPresentationStatusChecker
    {
        private readonly ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager;
        private readonly ISyncCommandManager syncCommandManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// Holds the running subscription; it is null while stopped.
        /// </summary>
        private IDisposable checks;

        public PresentationStatusChecker(ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager, ISyncCommandManager syncCommandManager,
            IConnectionHealthChecker connectionHealthChecker, ISchedulerHelper schedulerHelper, IStructuredLogging structuredLogging)
        {
            this.lorvinoDescriptorSyncManager = lorvinoDescriptorSyncManager;
            this.syncCommandManager = syncCommandManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.schedulerHelper = schedulerHelper;
            this.structuredLogging = structuredLogging;
        }

        public void Start(int intervalMs)
        {
            Stop();
            // The online test happens when a tick fires. FromAsync defers CheckAsync until Concat
            // subscribes, so a tick arriving during a running check waits behind it instead of
            // overlapping. With intervalMs 5000, the first check comes about 5 s after Start, not
            // at once.
            this.checks = Observable.Interval(TimeSpan.FromMilliseconds(intervalMs), this.schedulerHelper.TimerScheduler)
                .Where(_ => this.connectionHealthChecker.IsOnline)
                .Select(_ => Observable.FromAsync(CheckAsync))
                .Concat()
                .Subscribe();
        }

        public void Stop()
        {
            this.checks?.Dispose();
            this.checks = null;
        }

        private async Task CheckAsync()
        {
            // Exceptions are logged and swallowed so the pipeline survives, because an error
            // escaping CheckAsync would end the subscription and every later check. If the
            // descriptor sync throws, no commands are queued on that tick.
            try
            {
                await this.lorvinoDescriptorSyncManager.SyncLorvinoDescriptorsAsync();
                await this.syncCommandManager.AddSyncCommandsAsync();
            }
            catch (Exception exception)
            {
                this.structuredLogging.LogException(exception);
            }
        }
    }
}
