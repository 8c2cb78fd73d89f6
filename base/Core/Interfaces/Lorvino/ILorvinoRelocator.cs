using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Moves a presentation between this machine and the online account.
    /// </summary>
    public interface ILorvinoRelocator : IFunctionality
    {
        Task MoveToLocalAsync(LorvinoDescriptor lorvinoDescriptor);

        Task MoveToSyncedAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
