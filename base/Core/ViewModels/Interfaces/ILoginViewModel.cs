using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The sign-in page of the start screen.
    /// </summary>
    [InheritedExport]
    public interface ILoginViewModel : IScreen, IConductorItemViewModel
    {
    }
}
