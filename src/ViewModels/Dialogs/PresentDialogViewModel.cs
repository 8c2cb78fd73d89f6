/*
 * Drives the dialog for starting a remote presentation of one item and sharing its follow link.
 * InitializePresentDialog must run first: it stores the descriptor and window flags, then asks the
 * share service for a follow URL and keeps it only when the reply has the form "OK <url>". A
 * subscription to connection-status changes re-raises the online-dependent properties, and any
 * failure while fetching the link sets the error flag that disables starting.
 * CloseAndRequestPresentRemotely records the result, starts the presentation and logs the action;
 * Dispose releases the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class PresentDialogViewModel : DialogViewModelBase<PresentDialogResult, PresentDialogUserAction>, IPresentDialogViewModel
    {
        private static readonly TimeSpan MessageVisibileTimeSpan = TimeSpan.FromSeconds(2);

        private readonly IClipboard clipboard;
        private readonly IShareService shareService;
        private readonly ILorvinoOpener lorvinoOpener;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IUriNavigator uriNavigator;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// Holds the connection-status subscription created in the constructor; Dispose releases
        /// and clears it.
        /// </summary>
        private readonly List<IDisposable> subscriptions;

        private bool showInEditorWindow;
        private bool fromShare;

        private Uri followLink;

        private bool isAnyErrorVisible;

        public PresentDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, IClipboard clipboard, IShareService shareService, ILorvinoOpener lorvinoOpener, IConnectionHealthChecker connectionHealthChecker, IUriNavigator uriNavigator, IStructuredLogging structuredLogging) : base(localizableViewModelHelper)
        {
            this.clipboard = clipboard;
            this.shareService = shareService;
            this.lorvinoOpener = lorvinoOpener;
            this.connectionHealthChecker = connectionHealthChecker;
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
            // IsOffline, StartEnabled and IsAnyErrorVisibleAndOnline are computed from
            // connectionHealthChecker.IsOnline, so each status change must notify all three for
            // bindings to refresh.
            subscriptions = new List<IDisposable> {
                connectionHealthChecker.StatusChanged.NotifyPropertyChanges(this, () => IsOffline, () => StartEnabled, () => IsAnyErrorVisibleAndOnline)
            };
        }

        public LorvinoDescriptor LorvinoDescriptor { get; set; }

        /// <summary>
        /// Throws until LorvinoDescriptor is set, so InitializePresentDialog must run before the
        /// view binds.
        /// </summary>
        public string Title => LorvinoDescriptor.Title;

        public bool IsOffline => !connectionHealthChecker.IsOnline;

        /// <summary>
        /// Starting requires being online and having no visible error; either condition alone
        /// disables it.
        /// </summary>
        public bool StartEnabled => !IsOffline && !IsAnyErrorVisible;

        public bool IsAnyErrorVisible
        {
            get { return isAnyErrorVisible; }
            set {
                // Returning on an unchanged value avoids redundant notifications; a real change
                // also notifies the two properties derived from this flag.
                if (value == isAnyErrorVisible) {
                    return;
                }

                isAnyErrorVisible = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => StartEnabled);
                NotifyOfPropertyChange(() => IsAnyErrorVisibleAndOnline);
            }
        }

        public bool IsAnyErrorVisibleAndOnline => IsAnyErrorVisible && !IsOffline;

        public Uri FollowLink
        {
            get { return followLink; }
            set {
                // Equals handles null on either side, so clearing or first setting the link works.
                if (Equals(value, followLink)) {
                    return;
                }

                followLink = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Inside the editor, the dialog is parented to the editor window keyed by the descriptor's
        /// Lid, which requires LorvinoDescriptor to be set already.
        /// </summary>
        public override WindowId ParentWindowId => showInEditorWindow ? WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid) : WindowId.MainWindow;

        public void CloseAndRequestPresentRemotely()
        {
            // The result is recorded before the presentation is started and the action logged.
            DialogResult = PresentDialogUserAction.PresentRemotely;
            lorvinoOpener.StartRemotePresentation(LorvinoDescriptor);

            // Logs the two context flags as "1" or "0" alongside the item identifiers.
            structuredLogging
                .Create(ActionLogFieldValues.Share, ObjectLogFieldValues.StartDialog, TriggerLogFieldValues.Button)
                .WithLorvinoIds(LorvinoDescriptor)
                .WithField("is_editor", showInEditorWindow ? "1" : "0")
                .WithField("is_share_dialog", fromShare ? "1" : "0")
                .Log();
        }

        public async Task InitializePresentDialog(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow, bool fromShare)
        {
            // Stored before the await so Title and ParentWindowId work while the link request is
            // still pending.
            LorvinoDescriptor = lorvinoDescriptor;
            this.showInEditorWindow = showInEditorWindow;
            this.fromShare = fromShare;

            try {
                // An exception from the request, or from the Uri constructor on a malformed link,
                // lands in the catch: the error flag is set and FollowLink stays as it was.
                string link = await shareService.GetFollowUrlAsync(LorvinoDescriptor.Oid);
                string followLinkWithoutResultElement = ExtractFollowLink(link);

                // An unusable reply leaves FollowLink unset without showing an error.
                if (!string.IsNullOrEmpty(followLinkWithoutResultElement)) {
                    FollowLink = new Uri(followLinkWithoutResultElement);
                }
            }
            catch (Exception) {
                IsAnyErrorVisible = true;
            }
        }

        private string ExtractFollowLink(string link)
        {
            if (string.IsNullOrEmpty(link)) {
                return null;
            }

            var linkElements = link.Split(' ');
            if (linkElements[0] != "OK" || linkElements.Count() <= 1) {
                return null;
            }

            return linkElements[1].Trim();
        }

        public void CopyFollowLink(bool isTriggeredByClickingButton)
        {
            // Does nothing until a follow link has been obtained.
            if (FollowLink != null) {
                clipboard.SetText(FollowLink.ToString());
            }
        }

        public void OpenHelp()
        {
            // Help is only opened while online; offline the call does nothing.
            if (connectionHealthChecker.IsOnline) {
                uriNavigator.TryNavigateToRemotePresentHelpArticle();
            }
        }

        public override PresentDialogResult CreateNewResult(PresentDialogUserAction userAction)
        {
            return new PresentDialogResult { Action = userAction };
        }

        public override void Dispose()
        {
            base.Dispose();

            // Disposing the subscription stops status notifications reaching this instance;
            // clearing it makes a repeated Dispose dispose nothing more.
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }
    }
}
