using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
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

        /// <summary>
        /// Shows the editor window full screen, without its frame; RestoreLorvinoEditorWindow undoes it.
        /// </summary>
        void ShowLorvinoEditorWindowInFullScreen(WindowId windowId);

        void RestoreLorvinoEditorWindow(WindowId windowId);

        /// <summary>
        /// Activates the editor window and gives its content the keyboard focus.
        /// </summary>
        void FocusOnEditor(WindowId windowId);

        /// <summary>
        /// Asks over the window where to save a file; null when the user cancels.
        /// </summary>
        string PromptUserFileSaveSelection(WindowId windowId, string filter, string fileName);

        /// <summary>
        /// Asks over the window, or with no owner when null, which file to open; null when the user cancels.
        /// </summary>
        string PromptUserFileSelection(WindowId windowId, string filter);

        /// <summary>
        /// Shows the presentation's editor in a window of its own and gives it the opening mode. When the
        /// editor is open already, its window comes to the front and null is returned.
        /// </summary>
        ICefEditorViewModel OpenLorvinoEditor(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode);
    }
}
