using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The home screen's main page: the list of presentations under its header.
    /// </summary>
    [InheritedExport]
    public interface IDefaultContentViewModel : IScreen, IConductorItemViewModel
    {
        /// <summary>
        /// Loads the presentations of the signed-in user from the store and lists them.
        /// </summary>
        Task LoadLorvinosAsync();
    }
}
