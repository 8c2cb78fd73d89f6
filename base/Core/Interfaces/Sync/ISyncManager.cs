using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Keeps the synced presentations of this machine and the online account the same.
    /// </summary>
    [InheritedExport]
    public interface ISyncManager
    {
        /// <summary>
        /// Fires with each command as it starts to run.
        /// </summary>
        IObservable<ISyncCommand> CommandStarted { get; }

        /// <summary>
        /// Starts syncing for the signed-in user, from a full pass over the store.
        /// </summary>
        Task RestartProcessingAsync();

        /// <summary>
        /// Stops syncing: the running command is cancelled and the queue emptied.
        /// </summary>
        void StopProcessing();

        /// <summary>
        /// Runs the command ahead of the queued ones.
        /// </summary>
        void AddPriorityCommand(ISyncCommand command);

        /// <summary>
        /// Syncs the presentation ahead of the queued ones, when it needs a sync.
        /// </summary>
        Task AddPrioritySynchronizationAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Keeps the presentation out of every later sync.
        /// </summary>
        Task RestrictLorvinoFromSynchronizationAsync(Lid lid);
    }
}
