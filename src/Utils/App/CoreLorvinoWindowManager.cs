/*
 * Window manager that wraps Lorvino views in CoreLorvinoWindow and remembers the currently open
 * download-update and updater windows. EnsureWindow records those windows when they are created,
 * and their Closed handlers clear the references. The view manager can then call the getters to
 * activate an open window instead of opening a second one. It is a shared MEF part, so the tracked
 * windows are common to every user of the manager.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Caliburn.Micro;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.ViewModels.Interfaces;
using Lorvino.Desktop.Views;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Desktop.Utils.App
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreLorvinoWindowManager : LorvinoWindowManager, ICoreLorvinoWindowManager
    {
        /// <summary>
        /// Each field is null while its window is not open, and is set by EnsureWindow and reset by
        /// the matching Closed handler.
        /// </summary>
        private Window updaterWindow;
        private Window downloadUpdateWindow;

        public Window GetDownloadUpdateWindow() => downloadUpdateWindow;

        public Window GetUpdaterWindow() => updaterWindow;

        protected override ILorvinoWindow CreateWindowForLorvino(object model, object view)
        {
            // Models that are not IChildViewModel get no window, so null is returned to the base
            // class.
            if (model is IChildViewModel viewModel)
            {
                return new CoreLorvinoWindow(viewModel)
                {
                    Content = view
                };
            }

            return null;
        }

        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            // The base creates or finds the window first. This override only classifies it by the
            // model's interfaces, and one model could match both checks.
            var window = base.EnsureWindow(model, view, isDialog);

            if (model is IDownloadUpdaterViewModel)
            {
                downloadUpdateWindow = window;
                window.Closed += DownloadUpdateWindowClosed;
            }

            if (model is IUpdateViewModel)
            {
                updaterWindow = window;
                window.Closed += UpdaterWindowClosed;
            }

            return window;
        }


        /// <summary>
        /// Unsubscribing before clearing the field releases the window's reference to this handler.
        /// </summary>
        void DownloadUpdateWindowClosed(object sender, EventArgs e)
        {
            downloadUpdateWindow.Closed -= DownloadUpdateWindowClosed;
            downloadUpdateWindow = null;
        }

        void UpdaterWindowClosed(object sender, EventArgs e)
        {
            updaterWindow.Closed -= UpdaterWindowClosed;
            updaterWindow = null;
        }
    }
}
