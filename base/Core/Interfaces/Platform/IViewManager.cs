using System.ComponentModel.Composition;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Opens the program's windows, views and file pickers.
    /// </summary>
    [InheritedExport]
    public interface IViewManager
    {
        /// <summary>
        /// Shows the splash screen in a window of its own; closing the view model closes the window.
        /// </summary>
        void ShowSplashScreen(ISplashScreenViewModel splashScreenViewModel);
    }
}
