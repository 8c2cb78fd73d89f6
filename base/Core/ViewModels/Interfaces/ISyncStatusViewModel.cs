using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows whether presentations are being synced with the online account.
    /// </summary>
    [InheritedExport]
    public interface ISyncStatusViewModel
    {
        bool IsLorvinoSyncInProgress { get; }
    }
}
