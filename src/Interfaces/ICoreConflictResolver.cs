/*
 * Extends the platform conflict resolver. One method asks for a resolution inside the editor and
 * yields a CoreConflictResolutionStrategy. The other keeps both versions and returns the
 * descriptor of the resulting copy.
 */
using System.Threading.Tasks;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreConflictResolver : IConflictResolver
    {
        Task<CoreConflictResolutionStrategy> ResolveConflictInEditorAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<LorvinoDescriptor> KeepBothAndReturnWithCopy(LorvinoDescriptor lorvinoDescriptor);
    }
}
