using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Gives a token that is cancelled when work of its cancellation reason is cancelled, and runs work under it.
    /// </summary>
    public class LocalCancellationCoordinator : ILocalCancellationCoordinator
    {
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public LocalCancellationCoordinator(CancellationReason reason)
        {
            this.Reason = reason;
        }

        public CancellationReason Reason { get; }

        public CancellationToken Token
        {
            get { return this.cancellationTokenSource.Token; }
        }

        public async Task ExecuteUntilCompletionOrCancellationAsync(Func<CancellationToken, Task> action)
        {
            CancellationToken token = this.Token;
            if (token.IsCancellationRequested)
            {
                return;
            }

            try
            {
                await action(token).ConfigureAwait(true);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
        }

        /// <summary>
        /// Cancels the token; called by the global coordinator.
        /// </summary>
        public void Cancel()
        {
            try
            {
                this.cancellationTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
