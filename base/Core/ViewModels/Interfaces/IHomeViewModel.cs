using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The home screen the main window shows while a user is signed in.
    /// </summary>
    [InheritedExport]
    public interface IHomeViewModel : IScreen
    {
    }
}
