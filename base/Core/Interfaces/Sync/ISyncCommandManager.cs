using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Decides per presentation whether to upload, download or leave it, and queues the commands.
    /// </summary>
    [InheritedExport]
    public interface ISyncCommandManager
    {
        Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// The command the presentation needs now; null when it needs none.
        /// </summary>
        Task<ISyncCommand> CreateSyncCommandAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Queues a command for each presentation of the store that needs one.
        /// </summary>
        Task AddSyncCommandsAsync();
    }
}
