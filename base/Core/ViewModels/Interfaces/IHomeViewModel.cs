using System;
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
        /// <summary>
        /// Whether the sidebar is open, each time it opens or closes.
        /// </summary>
        IObservable<bool> IsSidebarOpenObservable { get; }

        void CloseSidebar();
    }
}
