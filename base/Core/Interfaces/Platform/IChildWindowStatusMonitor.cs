using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Tells which child windows (editors, dialogs) are open.
    /// </summary>
    [InheritedExport]
    public interface IChildWindowStatusMonitor
    {
        bool IsAnyChildWindowOpened { get; }

        /// <summary>
        /// The id of each child window when it opens.
        /// </summary>
        IObservable<WindowId> ChildWindowOpened { get; }

        /// <summary>
        /// The id of each child window when it has closed.
        /// </summary>
        IObservable<WindowId> ChildWindowClosed { get; }

        /// <summary>
        /// True while the editor window of the presentation is open.
        /// </summary>
        bool IsEditorOpened(Lid lid);
    }
}
