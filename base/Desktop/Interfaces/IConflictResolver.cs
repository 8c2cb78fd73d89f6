using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Resolves a presentation that changed both here and online.
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Asks the user over the main window which version to keep, and acts on the answer.
        /// </summary>
        Task ResolveConflictInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
