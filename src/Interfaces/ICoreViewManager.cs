/*
 * Extends the view manager with a follow view, the update-download view and Facebook login. The
 * updater view reports the user's choice, RemindMeLater or Update, through an observable.
 */
using Lorvino.Desktop.Models.Update;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using System;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreViewManager : IViewManager
    {
        void OpenFollowLorvinoView(FollowHtml followHtml);

        void ShowDownloadUpdateView(IDownloadUpdaterViewModel viewModel);

        IObservable<UpdateViewResult> ShowApplicationUpdaterView(IUpdateViewModel viewModel);

        void ShowLoginWithFacebookDialog(IFacebookLoginViewModel dialog);
    }
}
