/*
 * Opens and reuses the app's own windows through the Core object factory and the Core window
 * manager. Each method first asks the window manager for an existing window and brings or
 * activates it instead of opening a duplicate. Only when none exists is a view model created or
 * shown. The updater view returns its dialog result as an observable, and the login dialog opens
 * modally centred on its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Windows;
using Caliburn.Micro;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models.Update;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Desktop.Utils.App
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreViewManager : ViewManager, ICoreViewManager
    {
        private readonly ICoreObjectFactory viewModelFactory;
        private readonly ICoreLorvinoWindowManager windowManager;
        private readonly Dictionary<string, WindowState> previousLorvinoEditorState;

        public CoreViewManager(
            ICoreObjectFactory viewModelFactory,
            ICoreLorvinoWindowManager windowManager)
            : base(viewModelFactory, windowManager)
        {
            this.viewModelFactory = viewModelFactory;
            this.windowManager = windowManager;
            previousLorvinoEditorState = new Dictionary<string, WindowState>();
        }


        public void OpenFollowLorvinoView(FollowHtml followHtml)
        {
            // The window id is derived from followHtml, so the same follow content reuses a single
            // window.
            var followWindow = windowManager.GetChildWindow(WindowId.CreateFollowWindowId(followHtml));

            if (followWindow != null)
            {
                // The window is brought to the front on the UI thread, and the method returns
                // early, so no second view model is created.
                BringWindowToFrontInUIThread(followWindow);
                return;
            }

            var viewModel = viewModelFactory.CreateFollowVM(followHtml);

            // When followHtml.Title is null, the window title falls back to "Lorvino".
            windowManager.ShowWindow(viewModel, null, new Dictionary<string, object>() { ["Title"] = followHtml.Title ?? "Lorvino" });
        }

        public void ShowDownloadUpdateView(IDownloadUpdaterViewModel viewModel)
        {
            // The window manager clears this reference when the window closes, so a null here
            // means a new window must be shown.
            var window = windowManager.GetDownloadUpdateWindow();

            if (window != null)
            {
                window.Activate();
            }
            else
            {
                windowManager.ShowWindow(viewModel, null, null);
            }
        }

        public IObservable<UpdateViewResult> ShowApplicationUpdaterView(IUpdateViewModel viewModel)
        {
            var window = windowManager.GetUpdaterWindow();

            if (window != null)
            {
                window.Activate();

                // When a window is already open, this caller receives an empty observable that
                // completes at once with no result. Only the call that opened the window gets
                // viewModel.DialogResult.
                return Observable.Empty<UpdateViewResult>();
            }
            else
            {
                windowManager.ShowWindow(viewModel, null, null);

                return viewModel.DialogResult;
            }
        }

        public void ShowLoginWithFacebookDialog(IFacebookLoginViewModel dialog)
        {
            // Passed through to the dialog window so that it starts centred on its owner window.
            var extraDialogArgs = new Dictionary<string, object> { { "WindowStartupLocation", WindowStartupLocation.CenterOwner } };

            windowManager.ShowDialog(dialog, null, extraDialogArgs);
        }
    }
}
