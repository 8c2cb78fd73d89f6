using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Copies a presentation of the store into a new presentation of its own; null when the copy failed.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoCopier
    {
        /// <summary>
        /// A copy titled "Copy of ..." that is synced with the online account.
        /// </summary>
        Task<LorvinoDescriptor> MakeASyncedCopyAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// A copy with the given title that stays on this machine.
        /// </summary>
        Task<LorvinoDescriptor> MakeACopyAsync(LorvinoDescriptor lorvinoDescriptor, string title);
    }
}
