using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Keeps the synced presentations of this machine and the online account the same.
    /// </summary>
    [InheritedExport]
    public interface ISyncManager
    {
    }
}
