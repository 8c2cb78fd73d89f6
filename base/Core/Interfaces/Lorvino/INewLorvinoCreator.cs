using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Creates a new presentation, shows it in the list and opens it.
    /// </summary>
    [InheritedExport]
    public interface INewLorvinoCreator
    {
        Task CreateNewLorvinoAsync();
    }
}
