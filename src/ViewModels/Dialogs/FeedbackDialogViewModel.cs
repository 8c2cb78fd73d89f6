/*
 * Backs the feedback dialog: it tracks connectivity into IsOnline, forwards a non-blank message to
 * the desktop feedback service, records that the dialog reached its sent state, and turns cancel
 * and close actions into dialog results. The connectivity subscription is made in the constructor
 * and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Common.Logging.Interfaces;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class FeedbackDialogViewModel : DialogViewModelBase<DialogResult, CommonUserAction>, IFeedbackDialogViewModel
    {
        private readonly IDesktopFeedbackService desktopFeedbackService;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly List<IDisposable> subscriptions;

        private bool isFeedbackSent;
        private bool isOnline;

        public bool IsFeedbackSent
        {
            get { return isFeedbackSent; }
            set
            {
                if (value == isFeedbackSent)
                {
                    return;
                }

                isFeedbackSent = value;
                NotifyOfPropertyChange(() => IsFeedbackSent);
            }
        }

        /// <summary>
        /// Kept in step with the connection checker by the constructor's subscription rather than
        /// read on demand.
        /// </summary>
        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                if (value == isOnline)
                {
                    return;
                }

                isOnline = value;
                NotifyOfPropertyChange(() => IsOnline);
            }
        }

        public FeedbackDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, IDesktopFeedbackService desktopFeedbackService, 
            IConnectionHealthChecker connectionHealthChecker) : base(localizableViewModelHelper)
        {
            this.desktopFeedbackService = desktopFeedbackService;
            this.connectionHealthChecker = connectionHealthChecker;
            // StartWith seeds the stream with the current status so IsOnline is correct before the
            // first status change arrives.
            subscriptions = new List<IDisposable>
            {
                connectionHealthChecker.StatusChanged.StartWith(connectionHealthChecker.IsOnline).Subscribe(status => { IsOnline = status; })
            };
        }

        /// <summary>
        /// Always parented to the main window, unlike dialogs that can open over an editor.
        /// </summary>
        public override WindowId ParentWindowId => WindowId.MainWindow;

        public override void Dispose()
        {
            base.Dispose();

            subscriptions.DisposeAll();
        }

        /// <summary>
        /// The result carries no data; the chosen action is reported through DialogResult.
        /// </summary>
        public override DialogResult CreateNewResult(CommonUserAction userAction) => new DialogResult();

        /// <summary>
        /// A null, empty or whitespace-only message is not sent, but the dialog still moves to its
        /// sent state.
        /// </summary>
        public void Send(string feedbackMessage)
        {
            if (!string.IsNullOrWhiteSpace(feedbackMessage))
            {
                desktopFeedbackService.SendFeedbackAsync(feedbackMessage);
            }

            IsFeedbackSent = true;
        }

        /// <summary>
        /// Cancel and CloseDialog differ only in the action they report: Cancel versus Ok.
        /// </summary>
        public void Cancel()
        {
            DialogResult = CommonUserAction.Cancel;
        }

        public void CloseDialog()
        {
            DialogResult = CommonUserAction.Ok;
        }
    }
}
