/*
 * Tracks whether any sync command is running. Each started command adds one to a shared counter,
 * and the counter drops by one when that command's progress stream completes. The instance is
 * shared, so every consumer reads the same count.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// Counts the sync commands that have started and not yet ended.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SyncStatusViewModel : ISyncStatusViewModel
    {
        private int runningCommandCount;

        public SyncStatusViewModel(ISyncManager syncManager)
        {
            syncManager.CommandStarted.Subscribe(command =>
            {
                // Interlocked keeps the count right when commands start and end on different
                // threads.
                Interlocked.Increment(ref this.runningCommandCount);
                // Only completion of the progress stream counts as the end; the progress values
                // themselves are ignored.
                command.Progress.Subscribe(_ => { }, () => Interlocked.Decrement(ref this.runningCommandCount));
            });
        }

        public bool IsLorvinoSyncInProgress => this.runningCommandCount > 0;
    }
}
