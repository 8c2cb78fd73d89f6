using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Creates cancellation coordinators bound to a cancellation reason.
    /// </summary>
    [InheritedExport]
    public interface ILocalCancellationCoordinatorFactory
    {
        ILocalCancellationCoordinator GetLocalCancellationCoordinator(CancellationReason reason);
    }
}
