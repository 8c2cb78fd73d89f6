using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The window manager: shows each child view model (a presentation's editor, a followed
    /// presentation) in a window of the product's making, and keeps track of those windows by their ids.
    /// Used on the UI thread.
    /// </summary>
    public abstract class LorvinoWindowManager : WindowManager, ILorvinoWindowManager, IChildWindowStatusMonitor
    {
        private readonly Dictionary<WindowId, Window> childWindows = new Dictionary<WindowId, Window>();
        private readonly Subject<WindowId> childWindowOpened = new Subject<WindowId>();
        private readonly Subject<WindowId> childWindowClosed = new Subject<WindowId>();

        public bool IsAnyChildWindowOpened => this.childWindows.Count > 0;

        public IObservable<WindowId> ChildWindowOpened => this.childWindowOpened.AsObservable();

        public IObservable<WindowId> ChildWindowClosed => this.childWindowClosed.AsObservable();

        public bool IsEditorOpened(Lid lid)
        {
            return lid != null && this.childWindows.ContainsKey(WindowId.CreateLorvinoWindowId(lid));
        }

        public Window GetChildWindow(WindowId windowId)
        {
            Window window;
            return windowId != null && this.childWindows.TryGetValue(windowId, out window) ? window : null;
        }

        /// <summary>
        /// The window a child view model is shown in, holding its view; null to leave the model to an
        /// ordinary window.
        /// </summary>
        protected abstract ILorvinoWindow CreateWindowForLorvino(object model, object view);

        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            var childViewModel = model as IChildViewModel;
            if (childViewModel == null || isDialog || view is Window)
            {
                return base.EnsureWindow(model, view, isDialog);
            }

            var lorvinoWindow = CreateWindowForLorvino(model, view);
            if (lorvinoWindow == null)
            {
                return base.EnsureWindow(model, view, isDialog);
            }

            var window = (Window)lorvinoWindow;

            TrackChildWindow(childViewModel.WindowId, window);

            return window;
        }

        private void TrackChildWindow(WindowId windowId, Window window)
        {
            this.childWindows[windowId] = window;

            EventHandler closed = null;
            closed = (sender, e) =>
            {
                window.Closed -= closed;

                // A later window with the same id replaces this one and stays tracked.
                Window trackedWindow;
                if (this.childWindows.TryGetValue(windowId, out trackedWindow) && trackedWindow == window)
                {
                    this.childWindows.Remove(windowId);
                }

                this.childWindowClosed.OnNext(windowId);
            };
            window.Closed += closed;

            this.childWindowOpened.OnNext(windowId);
        }
    }
}
