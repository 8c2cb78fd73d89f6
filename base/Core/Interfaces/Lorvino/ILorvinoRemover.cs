using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Deletes a presentation from this machine and from the list.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoRemover
    {
        Task DeleteLorvinoAsync(ILorvinoCardViewModel lorvinoCard);
    }
}
