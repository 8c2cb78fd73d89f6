/*
 * Combines the lorvino window manager, the Caliburn window manager and child-window status
 * monitoring in one contract. It also hands out the WPF windows used to download an update and to
 * run the updater.
 */
using System.Windows;
using Caliburn.Micro;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreLorvinoWindowManager : 
        ILorvinoWindowManager,
        IWindowManager,
        IChildWindowStatusMonitor
    {
        Window GetDownloadUpdateWindow();

        Window GetUpdaterWindow();
    }
}
