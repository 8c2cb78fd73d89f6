using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The window shown while the program starts.
    /// </summary>
    [InheritedExport]
    public interface ISplashScreenViewModel : IScreen
    {
    }
}
