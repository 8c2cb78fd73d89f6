using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Cancels running work application-wide for a cancellation reason.
    /// </summary>
    [InheritedExport]
    public interface IGlobalCancellationCoordinator
    {
        /// <summary>
        /// Cancels everything running under the local coordinators made for this reason.
        /// </summary>
        void Cancel(CancellationReason reason);
    }
}
