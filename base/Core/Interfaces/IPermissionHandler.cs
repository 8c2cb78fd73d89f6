using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Tells what the signed-in user may do with a presentation.
    /// </summary>
    [InheritedExport]
    public interface IPermissionHandler
    {
        bool CanEdit(LorvinoDescriptor lorvinoDescriptor);
    }
}
