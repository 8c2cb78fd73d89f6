// Stand-in for the WPF platform part of Caliburn.Micro: keeps a window and its view model's life together.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Activates the model of a window, asks it before the window closes, deactivates it when the
    /// window has closed, and closes the window when the model is closed.
    /// </summary>
    internal class WindowConductor
    {
        private readonly object model;
        private readonly Window window;
        private bool deactivatingFromView;
        private bool closingFromViewModel;
        private bool closeConfirmed;

        public WindowConductor(object model, Window window)
        {
            this.model = model;
            this.window = window;

            if (model is IDeactivate deactivatable)
            {
                window.Closed += WindowClosed;
                deactivatable.Deactivated += ModelDeactivated;
            }

            if (model is IGuardClose)
            {
                window.Closing += WindowClosing;
            }
        }

        public Task ActivateAsync()
        {
            return ScreenExtensions.TryActivateAsync(model);
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            window.Closed -= WindowClosed;
            window.Closing -= WindowClosing;

            if (closingFromViewModel)
            {
                return;
            }

            var deactivatable = (IDeactivate)model;
            deactivatable.Deactivated -= ModelDeactivated;

            deactivatingFromView = true;
            Observe(deactivatable.DeactivateAsync(true, CancellationToken.None));
            deactivatingFromView = false;
        }

        private Task ModelDeactivated(object sender, DeactivationEventArgs e)
        {
            if (!e.WasClosed)
            {
                return Task.CompletedTask;
            }

            ((IDeactivate)model).Deactivated -= ModelDeactivated;

            if (deactivatingFromView)
            {
                return Task.CompletedTask;
            }

            closingFromViewModel = true;
            closeConfirmed = true;
            window.Close();
            closeConfirmed = false;
            closingFromViewModel = false;

            return Task.CompletedTask;
        }

        private async void WindowClosing(object sender, CancelEventArgs e)
        {
            if (e.Cancel || closeConfirmed)
            {
                return;
            }

            var canClose = ((IGuardClose)model).CanCloseAsync(CancellationToken.None);

            // The answer decides this close when it is ready at once; otherwise the window stays
            // open and closes again once the model agrees.
            if (canClose.IsCompleted)
            {
                e.Cancel = !canClose.Result;
                return;
            }

            e.Cancel = true;

            if (await canClose)
            {
                closeConfirmed = true;
                window.Close();
            }
        }

        private static async void Observe(Task task)
        {
            await task;
        }
    }
}
