/*
 * RestartProcessingAsync builds one session from three parts: a cancellation source linked to the
 * logout token, a subscription that starts the runner whenever a command is queued, and one that
 * runs a full pass on reconnect. All three sit in the processing SerialDisposable, so replacing or
 * clearing it cancels the token and drops both subscriptions. RunCommandsAsync takes commands from
 * the shared list until it is empty, cancelled or offline, skipping restricted Lids. An
 * Interlocked flag lets only one runner loop at a time.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Runs the queued sync commands one at a time while online. A full pass (leftovers of failed uploads
    /// deleted, descriptors brought in step with the account, a command queued for each presentation that
    /// needs one) runs at the start and whenever the connection comes back.
    /// </summary>
    public abstract class SyncManager : ISyncManager
    {
        private readonly ISyncCommandList syncCommandList;
        private readonly IStructuredLogging structuredLogging;
        private readonly ISyncCommandManager syncCommandManager;
        private readonly ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover;
        private readonly ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory;
        private readonly IDependencyContainer container;
        /// <summary>
        /// Emits each command just before it executes; restricted commands are never emitted.
        /// </summary>
        private readonly Subject<ISyncCommand> commandStarted = new Subject<ISyncCommand>();
        /// <summary>
        /// Lids added here stay restricted for the life of this manager. No method here removes
        /// them, including StopProcessing.
        /// </summary>
        private readonly HashSet<Lid> restrictedLids = new HashSet<Lid>();
        /// <summary>
        /// Assigning a new disposable disposes the previous one, which cancels the old session's
        /// token.
        /// </summary>
        private readonly SerialDisposable processing = new SerialDisposable();
        /// <summary>
        /// Set to 0 when no runner is active and 1 while RunCommandsAsync loops. It is changed only
        /// through Interlocked.
        /// </summary>
        private int isRunningCommands;

        /// <summary>
        /// The preferences, descriptor filter, settings, folder store, scheduler and product
        /// capabilities are taken for the products' managers.
        /// </summary>
        protected SyncManager(ISyncCommandList syncCommandList, IStructuredLogging structuredLogging, ISyncCommandManager syncCommandManager,
            ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager, IPreferencesDataStorage preferencesDataStorage, IConnectionHealthChecker connectionHealthChecker,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter, IApplicationSettingsManager applicationSettingsManager, IDependencyContainer container, IFolderStore folderStore,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover, ISchedulerHelper schedulerHelper, ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            IProductCapabilities productCapabilities)
        {
            this.syncCommandList = syncCommandList;
            this.structuredLogging = structuredLogging;
            this.syncCommandManager = syncCommandManager;
            this.lorvinoDescriptorSyncManager = lorvinoDescriptorSyncManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.unneededRemoteLorvinoRemover = unneededRemoteLorvinoRemover;
            this.localCancellationCoordinatorFactory = localCancellationCoordinatorFactory;
            this.container = container;
        }

        public IObservable<ISyncCommand> CommandStarted => this.commandStarted;

        /// <summary>
        /// Stops what ran before; the commands run until the user signs out or StopProcessing.
        /// </summary>
        public virtual async Task RestartProcessingAsync()
        {
            // Empties the queue and cancels the old token before the new session is built.
            StopProcessing();
            // Linked to the logout coordinator's token, so signing out cancels this session's
            // token as well.
            var cancellation = CancellationTokenSource.CreateLinkedTokenSource(
                this.localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.Logout).Token);
            CancellationToken token = cancellation.Token;
            // Both subscriptions capture this session's token, so work they start stops when the
            // session is replaced or stopped.
            this.processing.Disposable = new CompositeDisposable(
                Disposable.Create(cancellation.Cancel),
                this.syncCommandList.CommandAdded.Subscribe(_ => StartRunningCommands(token)),
                this.connectionHealthChecker.StatusChanged.Where(isOnline => isOnline).Subscribe(_ => RunFullPassAsync(token).Forget()));
            // Awaited, so the caller resumes once the first pass has queued commands and started
            // the runner, not when the commands finish.
            await RunFullPassAsync(token);
        }

        public virtual void StopProcessing()
        {
            // Setting null disposes the session: its token is cancelled, and later adds or
            // reconnects start no work. A command already executing sees the cancellation through
            // its token.
            this.processing.Disposable = null;
            this.syncCommandList.Clear();
        }

        public void AddPriorityCommand(ISyncCommand command)
        {
            // Jumps the queue, and its CommandAdded signal starts the runner if a session is
            // active.
            this.syncCommandList.AddPriority(command);
        }

        public async Task AddPrioritySynchronizationAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            ISyncCommand command = await this.syncCommandManager.CreateSyncCommandAsync(lorvinoDescriptor);
            // Null means the presentation needs no sync, so nothing is queued.
            if (command != null)
            {
                AddPriorityCommand(command);
            }
        }

        public Task RestrictLorvinoFromSynchronizationAsync(Lid lid)
        {
            lock (this.restrictedLids)
            {
                this.restrictedLids.Add(lid);
            }

            // Queued commands for this Lid are removed now. A command already running is not
            // stopped, and any command added later is skipped by RunCommandsAsync.
            this.syncCommandList.Remove(lid);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The queued commands run too, those left from before included.
        /// </summary>
        private async Task RunFullPassAsync(CancellationToken token)
        {
            // While offline, nothing runs, not even queued commands. The reconnect subscription
            // starts a pass later.
            if (!this.connectionHealthChecker.IsOnline)
            {
                return;
            }

            // The three steps run in order, and a failure in one skips the rest. The runner still
            // starts below for whatever is already queued.
            try
            {
                await this.unneededRemoteLorvinoRemover.RemoveAllAsync();
                await this.lorvinoDescriptorSyncManager.SyncLorvinoDescriptorsAsync();
                await this.syncCommandManager.AddSyncCommandsAsync();
            }
            catch (Exception exception)
            {
                this.structuredLogging.LogException(exception);
            }

            StartRunningCommands(token);
        }

        /// <summary>
        /// The commands run off the caller's thread, one at a time.
        /// </summary>
        private void StartRunningCommands(CancellationToken token)
        {
            // Task.Run moves the loop to the thread pool, so the CommandAdded subscriber or the
            // pass returns at once. The task is not awaited.
            Task.Run(() => RunCommandsAsync(token)).Forget();
        }

        private async Task RunCommandsAsync(CancellationToken token)
        {
            // Exchange sets the flag and returns its old value. A value of 1 means another runner
            // is already looping, so this call returns at once.
            if (Interlocked.Exchange(ref this.isRunningCommands, 1) == 1)
            {
                return;
            }

            try
            {
                ISyncCommand command;
                // All three tests run before each take. Cancellation, a lost connection or an
                // empty queue ends the loop and leaves any remaining commands queued.
                while (!token.IsCancellationRequested && this.connectionHealthChecker.IsOnline && (command = this.syncCommandList.TakeNext()) != null)
                {
                    // A restricted command has already been taken off the queue, so it is dropped
                    // without running or being announced.
                    if (!IsRestricted(command.LorvinoDescriptor.Lid))
                    {
                        this.commandStarted.OnNext(command);
                        // Commands are awaited one at a time. Any result other than
                        // HashCheckFailed, including Failed or Cancelled, just moves on to the
                        // next command.
                        if (await command.ExecuteAsync(token) == SyncResult.HashCheckFailed)
                        {
                            // The presentation changed online too: the user chooses which version stays.
                            await this.container.Get<IConflictResolver>().ResolveConflictInMainWindowAsync(command.LorvinoDescriptor);
                        }
                    }
                }
            }
            finally
            {
                // Reset in finally, so an exception from a command or the resolver still frees the
                // flag for the next runner.
                Interlocked.Exchange(ref this.isRunningCommands, 0);
            }
        }

        private bool IsRestricted(Lid lid)
        {
            lock (this.restrictedLids)
            {
                // Locked because RestrictLorvinoFromSynchronizationAsync can add Lids while the
                // runner reads them on a pool thread.
                return this.restrictedLids.Contains(lid);
            }
        }
    }
}
