using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows how many synced presentations the user has, and how many of them are the user's own
    /// and how many are shared with the user.
    /// </summary>
    [InheritedExport]
    public interface ISyncedLorvinoCountDisplayer
    {
        int SyncedLorvinoCount { get; set; }

        int OwnedSyncedLorvinoCount { get; set; }

        int SharedSyncedLorvinoCount { get; set; }
    }
}
