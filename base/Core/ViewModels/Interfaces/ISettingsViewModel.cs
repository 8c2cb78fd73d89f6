using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The settings page of the home screen.
    /// </summary>
    [InheritedExport]
    public interface ISettingsViewModel : IScreen, IConductorItemViewModel
    {
    }
}
