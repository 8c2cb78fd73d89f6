using System;
using System.Threading;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Gives a token that is cancelled for one cancellation reason, and runs work under it.
    /// Instances come from ILocalCancellationCoordinatorFactory, so it is not a container export.
    /// </summary>
    public interface ILocalCancellationCoordinator
    {
        CancellationToken Token { get; }

        Task ExecuteUntilCompletionOrCancellationAsync(Func<CancellationToken, Task> action);
    }
}
