using System.ComponentModel.Composition;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Opens and tracks the presentation windows.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoWindowManager : IWindowManager
    {
        /// <summary>
        /// The open child window with this id, or null.
        /// </summary>
        Window GetChildWindow(WindowId windowId);
    }
}
