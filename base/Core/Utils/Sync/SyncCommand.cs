/*
 * A subclass supplies RunSyncProcessAsync, and ExecuteAsync turns its outcome into a SyncResult. A
 * normal return is Succeeded, cancellation is Cancelled, a SyncProcessException carries its own
 * result, and anything else is logged as Failed. The helper methods read the token that
 * ExecuteAsync stores. Before that it is the default token, which never reports cancellation.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// A sync of one presentation: its steps run once, in RunSyncProcessAsync, with their findings in State.
    /// </summary>
    public abstract class SyncCommand<TState> : ISyncCommand where TState : new()
    {
        /// <summary>
        /// Subscribers get percentages during the run and a completion when ExecuteAsync ends.
        /// </summary>
        private readonly Subject<double> progress = new Subject<double>();
        private readonly IStructuredLogging structuredLogging;

        protected SyncCommand(IStructuredLogging structuredLogging, LorvinoDescriptor lorvinoDescriptor, ActionLogFieldValues startAction, TriggerLogFieldValues trigger)
        {
            this.structuredLogging = structuredLogging;
            LorvinoDescriptor = lorvinoDescriptor;
            // The new() constraint gives each command its own fresh state object.
            State = new TState();
            LogCoordinator = new SyncLogCoordinator(structuredLogging, lorvinoDescriptor, startAction, trigger);
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        public TState State { get; }

        public SyncLogCoordinator LogCoordinator { get; }

        public CancellationToken CancellationToken { get; private set; }

        public IObservable<double> Progress => this.progress;

        public abstract Task RunSyncProcessAsync();

        public async Task<SyncResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
            LogCoordinator.LogStarted();
            SyncResult result;
            try
            {
                await RunSyncProcessAsync();
                result = SyncResult.Succeeded;
            }
            catch (OperationCanceledException)
            {
                result = SyncResult.Cancelled;
            }
            catch (SyncProcessException exception)
            {
                // This catch must stay before the general one, or the carried result would be
                // replaced by Failed.
                result = exception.Result;
            }
            catch (Exception exception)
            {
                // Only unexpected exceptions are logged here. Cancellation and
                // SyncProcessException show up only through the result passed to LogFinished.
                this.structuredLogging.LogException(exception);
                result = SyncResult.Failed;
            }

            if (result != SyncResult.Succeeded)
            {
                // Runs for Cancelled, Failed and any other result a SyncProcessException carries,
                // before the finish entry is written.
                OnSyncFailed();
            }

            LogCoordinator.LogFinished(result);
            // Completed for every result, so Progress subscribers always see the end.
            this.progress.OnCompleted();
            return result;
        }

        /// <summary>
        /// Runs after a sync that did not succeed.
        /// </summary>
        protected virtual void OnSyncFailed()
        {
        }

        /// <summary>
        /// Reports the percentage done; a cancelled command stops here.
        /// </summary>
        protected void NotifyProgressIfNotCancelledNorPaused(double percentage)
        {
            // A cancelled command throws here before any percentage is sent, and ExecuteAsync
            // reports that as Cancelled.
            CancellationToken.ThrowIfCancellationRequested();
            this.progress.OnNext(percentage);
        }

        /// <summary>
        /// Throws when the command was cancelled; otherwise gives the exception that fails it.
        /// </summary>
        protected Exception ThrowsCancelledOrCreateSyncFailedException()
        {
            // The caller throws the returned exception. A cancelled command therefore ends as
            // Cancelled, and any other command ends as Failed.
            CancellationToken.ThrowIfCancellationRequested();
            return new SyncProcessException(SyncResult.Failed);
        }
    }
}
