using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Opens the program's windows through the window manager.
    /// </summary>
    public abstract class ViewManager : IViewManager
    {
        private readonly ILorvinoWindowManager windowManager;

        /// <summary>
        /// The object factory is taken for the products' view managers, which build the view models
        /// of the windows they open with it.
        /// </summary>
        protected ViewManager(IObjectFactory objectFactory, ILorvinoWindowManager windowManager)
        {
            if (objectFactory == null)
            {
                throw new ArgumentNullException(nameof(objectFactory));
            }

            if (windowManager == null)
            {
                throw new ArgumentNullException(nameof(windowManager));
            }

            this.windowManager = windowManager;
        }

        public virtual void ShowSplashScreen(ISplashScreenViewModel splashScreenViewModel)
        {
            if (splashScreenViewModel == null)
            {
                throw new ArgumentNullException(nameof(splashScreenViewModel));
            }

            var settings = new Dictionary<string, object>
            {
                { "WindowStartupLocation", WindowStartupLocation.CenterScreen },
                { "ResizeMode", ResizeMode.NoResize }
            };

            this.windowManager.ShowWindow(splashScreenViewModel, null, settings);
        }

        /// <summary>
        /// Brings the window to the front, from any thread.
        /// </summary>
        protected void BringWindowToFrontInUIThread(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            Execute.OnUIThread(() => BringWindowToFront(window));
        }

        /// <summary>
        /// Restores the window when it is minimized, shows and activates it; switching Topmost on and
        /// off lifts it over the other programs' windows without keeping it there.
        /// </summary>
        protected virtual void BringWindowToFront(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            if (!window.IsVisible)
            {
                window.Show();
            }

            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }
    }
}
