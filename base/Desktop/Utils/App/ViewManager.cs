using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using Microsoft.Win32;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Opens the program's windows through the window manager.
    /// </summary>
    public abstract class ViewManager : IViewManager
    {
        private readonly IObjectFactory objectFactory;
        private readonly ILorvinoWindowManager windowManager;
        private readonly Dictionary<WindowId, Tuple<WindowStyle, WindowState>> stylesBeforeFullScreen = new Dictionary<WindowId, Tuple<WindowStyle, WindowState>>();

        /// <summary>
        /// The object factory builds the view models of the windows opened.
        /// </summary>
        protected ViewManager(IObjectFactory objectFactory, ILorvinoWindowManager windowManager)
        {
            this.objectFactory = objectFactory;
            this.windowManager = windowManager;
        }

        public virtual void ShowSplashScreen(ISplashScreenViewModel splashScreenViewModel)
        {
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

        /// <summary>
        /// Remembers the window's frame and state for RestoreLorvinoEditorWindow; call on the UI thread.
        /// </summary>
        public virtual void ShowLorvinoEditorWindowInFullScreen(WindowId windowId)
        {
            Window window = this.windowManager.GetChildWindow(windowId);
            if (window == null || window.WindowStyle == WindowStyle.None)
            {
                return;
            }

            this.stylesBeforeFullScreen[windowId] = Tuple.Create(window.WindowStyle, window.WindowState);

            // Leaving the maximized state first makes the borderless window cover the taskbar too.
            window.WindowStyle = WindowStyle.None;
            window.WindowState = WindowState.Normal;
            window.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Gives the window back the frame and state it had before full screen; call on the UI thread.
        /// </summary>
        public virtual void RestoreLorvinoEditorWindow(WindowId windowId)
        {
            Window window = this.windowManager.GetChildWindow(windowId);
            Tuple<WindowStyle, WindowState> styleBeforeFullScreen;
            if (window == null || !this.stylesBeforeFullScreen.TryGetValue(windowId, out styleBeforeFullScreen))
            {
                return;
            }

            this.stylesBeforeFullScreen.Remove(windowId);
            window.WindowStyle = styleBeforeFullScreen.Item1;
            window.WindowState = styleBeforeFullScreen.Item2;
        }

        /// <summary>
        /// Call on the UI thread.
        /// </summary>
        public virtual void FocusOnEditor(WindowId windowId)
        {
            Window window = this.windowManager.GetChildWindow(windowId);
            if (window == null)
            {
                return;
            }

            window.Activate();
            var content = window.Content as UIElement;
            if (content != null)
            {
                content.Focus();
            }
        }

        /// <summary>
        /// From any thread: the dialog is shown on the UI thread, over the window when it is open.
        /// </summary>
        public virtual string PromptUserFileSaveSelection(WindowId windowId, string filter, string fileName)
        {
            string selectedPath = null;
            Execute.OnUIThread(() =>
            {
                var dialog = new SaveFileDialog
                {
                    Filter = filter,
                    FileName = fileName,
                    OverwritePrompt = true
                };

                Window owner = this.windowManager.GetChildWindow(windowId);
                bool? result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
                selectedPath = result == true ? dialog.FileName : null;
            });

            return selectedPath;
        }

        /// <summary>
        /// From any thread: the dialog is shown on the UI thread, over the window when it is open.
        /// </summary>
        public virtual string PromptUserFileSelection(WindowId windowId, string filter)
        {
            string selectedPath = null;
            Execute.OnUIThread(() =>
            {
                var dialog = new OpenFileDialog
                {
                    Filter = filter,
                    CheckFileExists = true
                };

                Window owner = this.windowManager.GetChildWindow(windowId);
                bool? result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
                selectedPath = result == true ? dialog.FileName : null;
            });

            return selectedPath;
        }

        /// <summary>
        /// Call on the UI thread.
        /// </summary>
        public virtual ICefEditorViewModel OpenLorvinoEditor(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode)
        {
            Window window = this.windowManager.GetChildWindow(WindowId.CreateLorvinoWindowId(lorvinoDescriptor.Lid));
            if (window != null)
            {
                BringWindowToFront(window);
                (window.DataContext as ICefEditorViewModel)?.HandleEditorOpenRequest(openingMode);
                return null;
            }

            ICefEditorViewModel editorViewModel = this.objectFactory.CreateEditorViewModel(lorvinoDescriptor);
            this.windowManager.ShowWindow(editorViewModel, null, null);
            editorViewModel.HandleEditorOpenRequest(openingMode);
            return editorViewModel;
        }
    }
}
