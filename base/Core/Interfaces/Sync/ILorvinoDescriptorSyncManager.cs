using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Brings the descriptors of the synced presentations up to date with the online account.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoDescriptorSyncManager
    {
    }
}
