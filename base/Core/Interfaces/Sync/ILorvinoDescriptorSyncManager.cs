using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Brings the descriptors of the synced presentations up to date with the online account.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoDescriptorSyncManager
    {
        /// <summary>
        /// Adds the presentations new to the account, takes the online versions and details of the
        /// known ones and marks those gone from the account as deleted.
        /// </summary>
        Task SyncLorvinoDescriptorsAsync();

        /// <summary>
        /// Gives the online copy the local title.
        /// </summary>
        Task RenameRemoteLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
