using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Cancels running work application-wide for a cancellation reason.
    /// </summary>
    [InheritedExport]
    public interface IGlobalCancellationCoordinator
    {
    }
}
