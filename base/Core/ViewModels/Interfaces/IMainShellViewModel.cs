using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The main window's view model, which the bootstrapper shows at start.
    /// </summary>
    [InheritedExport]
    public interface IMainShellViewModel
    {
        /// <summary>
        /// Takes the data a later copy of the program handed to this one.
        /// </summary>
        Task AcceptStringDataAsync(string stringData);
    }
}
