using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using Caliburn.Micro;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    /// <summary>
    /// View model for the share dialog. It shows and applies a presentation's online privacy and
    /// reuse settings, builds the share link, hosts the collaborator list and can ask an open
    /// editor to save and reload. Call InitializeShareDialogAsync before reading Title, CanPresent,
    /// IsEditorOpen or ParentWindowId, because they all dereference LorvinoDescriptor.
    /// </summary>
    public class CoreShareDialogViewModel
        : DialogViewModelBase<ShareDialogResult, ShareDialogUserAction>, ICoreShareDialogViewModel
    {
        private readonly IShareService shareService;
        private readonly IClipboard clipboard;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly IStructuredLogging structuredLogging;
        private readonly IUriNavigator uriNavigator;

        /// <summary>
        /// Observers registered through Subscribe; ExecuteEditorJavascriptCommand pushes each
        /// command to them, which is how a save-and-reload reaches an open editor.
        /// </summary>
        private readonly List<IObserver<JavascriptCall>> jsCallObservers = new List<IObserver<JavascriptCall>>();
        /// <summary>
        /// Built in the constructor and disposed in Dispose; holds the collaborator list,
        /// connectivity and child-window subscriptions.
        /// </summary>
        private readonly List<IDisposable> subscriptions;
        /// <summary>
        /// Emits once at the start of every apply attempt; the same stream is handed to
        /// ShowMessageUntilUserInputOrTimeSpan after a failure, so a new attempt counts as input
        /// for that message.
        /// </summary>
        private readonly Subject<Unit> applyNewPrivacyAndCopyrightStream;
        private readonly ISchedulerHelper schedulerHelper;
        /// <summary>
        /// Read once from preferences at construction, so a later account change is not reflected
        /// here.
        /// </summary>
        private readonly int currentUserId;

        private bool showInEditorWindow;
        private bool selectedCopyright;
        private bool isEditorReloading;
        private bool isPrivacyDownloaded;
        private bool privacyAndCopyrightChangeFailedErrorMessageVisible;
        private bool initializingSharingDialog;
        private Uri copyLink;
        private OnlinePrivacyLevels selectedOnlinePrivacy;
        private ShareSection selectedAccordionItem;

        public CoreShareDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, IShareService shareService, IPreferencesDataStorage preferencesDataStorage, IClipboard clipboard, IConnectionHealthChecker connectionHealthChecker, IChildWindowStatusMonitor childWindowStatusMonitor, IStructuredLogging structuredLogging, IUriNavigator uriNavigator, ICoreCollaboratorListViewModel collaboratorListViewModel, ISchedulerHelper schedulerHelper) : base(localizableViewModelHelper)
        {
            this.clipboard = clipboard;
            this.connectionHealthChecker = connectionHealthChecker;
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.structuredLogging = structuredLogging;
            this.uriNavigator = uriNavigator;
            this.shareService = shareService;
            this.schedulerHelper = schedulerHelper;
            CollaboratorListViewModel = collaboratorListViewModel;

            applyNewPrivacyAndCopyrightStream = new Subject<Unit>();

            // Collaborator-list and connectivity changes are re-raised as this view model's own
            // property changes so bindings on IsNetworkErrorVisible and IsOffline refresh; both
            // opening and closing a child window feed the same handler, which filters by window
            // id.
            subscriptions = new List<IDisposable>
            {
                CollaboratorListViewModel.FirstCoeditCollaboratorInvited.Subscribe(_ => EnableEditorForCollaborationIfOpened()),
                CollaboratorListViewModel.SharingInformationAcquired.Subscribe(HandleSharingInformationAcquired),
                CollaboratorListViewModel.CurrentUserRemovedFromLorvino.Subscribe(_ => HandleCurrentUserRemovedFromLorvino()),
                CollaboratorListViewModel.OnPropertyChanges(x => x.IsNetworkErrorVisible).NotifyPropertyChanges(this, () => IsNetworkErrorVisible),
                connectionHealthChecker.StatusChanged.NotifyPropertyChanges(this, () => IsOffline),
                childWindowStatusMonitor.ChildWindowOpened.Subscribe(HandleEditorOpenStateChange),
                childWindowStatusMonitor.ChildWindowClosed.Subscribe(HandleEditorOpenStateChange)
            };

            currentUserId = preferencesDataStorage.UserAccount.UserId.IntegerValue;
        }

        public ICoreCollaboratorListViewModel CollaboratorListViewModel { get; }

        /// <summary>
        /// The applied values are the last ones the service confirmed, while the Selected
        /// properties are what the dialog shows; a failed apply copies the applied values back into
        /// the selected ones.
        /// </summary>
        public OnlinePrivacyLevels AppliedOnlinePrivacyLevel { get; set; }
        public bool AppliedCopyright { get; set; }
        public LorvinoDescriptor LorvinoDescriptor { get; set; }

        public string Title => LorvinoDescriptor.Title;

        public virtual bool CanPresent => LorvinoDescriptor.CanEdit;

        public int CurrentUserId => currentUserId;

        public bool SelectedCopyright
        {
            get { return selectedCopyright; }
            set
            {
                if (value == selectedCopyright)
                {
                    return;
                }

                selectedCopyright = value;
                NotifyOfPropertyChange(() => SelectedCopyright);
            }
        }

        public ShareSection SelectedAccordionItem
        {
            get { return selectedAccordionItem; }
            set
            {
                if (value == selectedAccordionItem)
                {
                    return;
                }

                selectedAccordionItem = value;
                NotifyOfPropertyChange(() => SelectedAccordionItem);
            }
        }

        public OnlinePrivacyLevels SelectedOnlinePrivacy
        {
            get { return selectedOnlinePrivacy; }
            set
            {
                if (value == selectedOnlinePrivacy)
                {
                    return;
                }

                selectedOnlinePrivacy = value;
                NotifyOfPropertyChange(() => SelectedOnlinePrivacy);
            }
        }

        /// <summary>
        /// Derived from two sources, so the collaborator list's flag and
        /// PrivacyAndCopyrightChangeFailedErrorMessageVisible each trigger a change notification
        /// for it.
        /// </summary>
        public bool IsNetworkErrorVisible => CollaboratorListViewModel.IsNetworkErrorVisible || PrivacyAndCopyrightChangeFailedErrorMessageVisible;

        public bool IsEditorReloading
        {
            get { return isEditorReloading; }
            set
            {
                if (value == isEditorReloading)
                {
                    return;
                }

                isEditorReloading = value;
                NotifyOfPropertyChange(() => IsEditorReloading);
            }
        }

        public bool IsOffline => !connectionHealthChecker.IsOnline;

        public bool IsPrivacyDownloaded
        {
            get { return isPrivacyDownloaded; }
            set
            {
                if (value == isPrivacyDownloaded)
                {
                    return;
                }

                isPrivacyDownloaded = value;
                NotifyOfPropertyChange(() => IsPrivacyDownloaded);
            }
        }

        /// <summary>
        /// True only during InitializeShareDialogAsync; HandleSharingInformationAcquired ignores
        /// sharing information whenever this is false.
        /// </summary>
        public virtual bool InitializingSharingDialog
        {
            get { return initializingSharingDialog; }
            set
            {
                if (value == initializingSharingDialog)
                {
                    return;
                }

                initializingSharingDialog = value;
                NotifyOfPropertyChange(() => InitializingSharingDialog);
            }
        }

        public Uri CopyLink
        {
            get { return copyLink; }
            set
            {
                if (Equals(value, copyLink))
                {
                    return;
                }

                copyLink = value;
                NotifyOfPropertyChange(() => CopyLink);
            }
        }

        public bool IsEditorOpen => childWindowStatusMonitor.IsEditorOpened(LorvinoDescriptor.Lid);
        /// <summary>
        /// With showInEditorWindow the dialog is parented to this presentation's editor window,
        /// found by its Lid; otherwise to the main window.
        /// </summary>
        public override WindowId ParentWindowId => showInEditorWindow ? WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid) : WindowId.MainWindow;

        public bool PrivacyAndCopyrightChangeFailedErrorMessageVisible
        {
            get { return privacyAndCopyrightChangeFailedErrorMessageVisible; }
            set
            {
                if (value == privacyAndCopyrightChangeFailedErrorMessageVisible)
                {
                    return;
                }

                privacyAndCopyrightChangeFailedErrorMessageVisible = value;
                NotifyOfPropertyChange(() => PrivacyAndCopyrightChangeFailedErrorMessageVisible);
                // IsNetworkErrorVisible reads this flag, so it must be re-notified here or the
                // combined error would not update in the view.
                NotifyOfPropertyChange(() => IsNetworkErrorVisible);
            }
        }

        /// <summary>
        /// The descriptor and the editor-window flag are stored before any awaited call, because
        /// the logging, Title, CanPresent and ParentWindowId all read them. The initializing flag
        /// is raised first so sharing information that arrives during the collaborator list's setup
        /// is accepted.
        /// </summary>
        public virtual async Task<bool> InitializeShareDialogAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow, ShareSection section = ShareSection.GetLink)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            this.showInEditorWindow = showInEditorWindow;
            InitializingSharingDialog = true;

            var isSucceeded = false;

            using (var timeMeasure = schedulerHelper.StartTimeMeasure())
            {
                var sharingInfo = await shareService.GetSharingInformationAsync(LorvinoDescriptor.Oid);
                // Success is taken only from the collaborator list setup; the fetched sharing
                // information is passed to it rather than applied here.
                isSucceeded = await CollaboratorListViewModel.InitializeCollaboratorList(lorvinoDescriptor, showInEditorWindow, sharingInfo);

                // Keeps the loading state up for a minimum time even when both calls return
                // quickly, so the loading view does not just flicker.
                await timeMeasure.EnsureMinimumLoadingTimePassed();
            }

            InitializingSharingDialog = false;

            LogCoreShareDialogLoad(isSucceeded);
            // When loading failed, the requested section is replaced by CollaborateByEmail; for
            // example a GetLink request that fails opens on CollaborateByEmail.
            SelectedAccordionItem = isSucceeded ? section : ShareSection.CollaborateByEmail;

            return isSucceeded;
        }

        private void HandleSharingInformationAcquired(SharingInformation sharingInfo)
        {
            if (!InitializingSharingDialog)
            {
                return;
            }

            // Selected and applied values start equal, taken from the server, so a later failed
            // apply has a known state to roll back to.
            SelectedOnlinePrivacy = sharingInfo.Privacy.ToOnlinePrivacyLevel();
            SelectedCopyright = sharingInfo.Copyright;

            UpdateLorvinoDescriptorPrivacyAndCopyright(SelectedOnlinePrivacy, SelectedCopyright);

            AppliedOnlinePrivacyLevel = SelectedOnlinePrivacy;
            AppliedCopyright = SelectedCopyright;

            // Built here because this is the only place sharing information is stored;
            // CopyLorvinoLink needs this value to be set first.
            CopyLink = InitializeCopyLink(sharingInfo);

            IsPrivacyDownloaded = true;
        }

        /// <summary>
        /// Optimistic update: the selection shows the new values before the service answers. For
        /// example, with Private and false applied, a request for Public and true that fails puts
        /// the selection back to Private and false and shows the error message.
        /// </summary>
        public virtual async Task ApplyNewPrivacyAndCopyright(OnlinePrivacyLevels newPrivacy, bool newCopyright)
        {
            applyNewPrivacyAndCopyrightStream.OnNext(Unit.Default);

            SelectedOnlinePrivacy = newPrivacy;
            SelectedCopyright = newCopyright;

            var success = await shareService.SetPrivacyAsync(LorvinoDescriptor.Oid, newPrivacy, newCopyright);

            // Logged before the applied values change, so the comparison inside sees the previous
            // values and logs only what actually differs.
            LogNewPrivacyAndCopyright(newPrivacy, newCopyright, AppliedOnlinePrivacyLevel, AppliedCopyright, success);

            if (success)
            {
                UpdateLorvinoDescriptorPrivacyAndCopyright(newPrivacy, newCopyright);

                AppliedOnlinePrivacyLevel = newPrivacy;
                AppliedCopyright = newCopyright;
            }
            else
            {
                SelectedOnlinePrivacy = AppliedOnlinePrivacyLevel;
                SelectedCopyright = AppliedCopyright;

                CollaboratorListViewModel.ShowMessageUntilUserInputOrTimeSpan(applyNewPrivacyAndCopyrightStream, () => PrivacyAndCopyrightChangeFailedErrorMessageVisible);
            }
        }

        /// <summary>
        /// The result carries DialogResult as set by Present or by removal of the current user; the
        /// userAction argument is not used.
        /// </summary>
        public override ShareDialogResult CreateNewResult(ShareDialogUserAction userAction) => new ShareDialogResult
        {
            Action = DialogResult
        };

        public override void Dispose()
        {
            base.Dispose();

            // Base disposal runs first, then this view model's subscriptions; the injected
            // collaborator list is disposed here too, so it is owned by this dialog and must not
            // be reused afterwards.
            subscriptions.DisposeAll();
            subscriptions.Clear();

            CollaboratorListViewModel.Dispose();
        }

        /// <summary>
        /// A button click and a keyboard copy are logged as different actions and triggers, but
        /// both copy the same link; CopyLink must already be set.
        /// </summary>
        public void CopyLorvinoLink(bool isTriggeredByClickingButton)
        {
            if (isTriggeredByClickingButton)
            {
                CreateShareLogEntry(ActionLogFieldValues.Click, ObjectLogFieldValues.CopyLinkButton, TriggerLogFieldValues.MouseClick).Log();
            }
            else
            {
                CreateShareLogEntry(ActionLogFieldValues.Copy, ObjectLogFieldValues.LorvinoUrl, TriggerLogFieldValues.Keyboard).Log();
            }
            clipboard.SetText(CopyLink.ToString());
        }

        public void Present()
        {
            DialogResult =  ShareDialogUserAction.OpenInPresenter;
        }

        public async Task ToggleCopyright()
        {
            await ApplyNewPrivacyAndCopyright(SelectedOnlinePrivacy, !SelectedCopyright);
        }

        /// <summary>
        /// Does nothing while offline, since the help article is remote.
        /// </summary>
        public void OpenHelp()
        {
            if (!connectionHealthChecker.IsOnline)
            {
                return;
            }

            uriNavigator.TryNavigateToRemotePresentHelpArticle();
        }

        /// <summary>
        /// Each registered observer receives every command passed to ExecuteEditorJavascriptCommand
        /// until its returned subscription is disposed.
        /// </summary>
        public IDisposable Subscribe(IObserver<JavascriptCall> observer) => jsCallObservers.SubscribeObserver(observer);

        public void ExecuteEditorJavascriptCommand(JavascriptCall javascriptCall) => jsCallObservers.CallOnNexts(javascriptCall);

        private void LogCoreShareDialogLoad(bool isSucceeded)
        {
            // Privacy and checkbox fields are added only on success, since otherwise the
            // selections were never filled from sharing information; the status is logged either
            // way.
            CreateShareLogEntry(ActionLogFieldValues.Load, ObjectLogFieldValues.CoreShareDialog, TriggerLogFieldValues.CodeAction)
                .WithEnumFieldIf(isSucceeded, "online_privacy_level", SelectedOnlinePrivacy)
                .WithEnumFieldIf(isSucceeded, "reusable_checkbox_state", SelectedCopyright ? CheckedLogFieldValues.Checked : CheckedLogFieldValues.Unchecked)
                .LogWithStatus(isSucceeded);
        }

        /// <summary>
        /// Acts only when this presentation's editor is open and coediting is not yet on. The
        /// reloading flag is cleared by a fixed four-second timer, not by the reload finishing. The
        /// upload-notification flag is set before the save-and-reload command so the upload it
        /// triggers sees it.
        /// </summary>
        private void EnableEditorForCollaborationIfOpened()
        {
            if (IsEditorOpen && !LorvinoDescriptor.LorvinoState.IsCoeditEnabled)
            {
                IsEditorReloading = true;
                Observable.Timer(TimeSpan.FromSeconds(4)).Subscribe(_ => IsEditorReloading = false);

                LorvinoDescriptor.LorvinoState.DoNotNotifyOnlineBrowsersAtNextUpload = true;
                ExecuteEditorJavascriptCommand(new JavascriptCall { Code = "document['main'].saveAndReload();" });
            }
        }

        private void LogNewPrivacyAndCopyright(OnlinePrivacyLevels newPrivacy, bool newCopyright, OnlinePrivacyLevels previousPrivacy, bool previousCopyright, bool isSucceeded)
        {
            if (newPrivacy != previousPrivacy)
            {
                CreateShareLogEntry(ActionLogFieldValues.Apply, ObjectLogFieldValues.OnlinePrivacyLevel, TriggerLogFieldValues.ButtonClick)
                    .WithField("online_privacy_level", newPrivacy)
                    .LogWithStatus(isSucceeded);
            }

            if (newCopyright != previousCopyright)
            {
                CreateShareLogEntry(ActionLogFieldValues.Apply, ObjectLogFieldValues.ReusableCheckbox, TriggerLogFieldValues.ButtonClick)
                    .WithField("reusable_checkbox_state", newCopyright ? CheckedLogFieldValues.Checked : CheckedLogFieldValues.Unchecked)
                    .LogWithStatus(isSucceeded);
            }
        }

        /// <summary>
        /// Every share log entry gets the presentation ids, details and the sharing feature tag, so
        /// LorvinoDescriptor must be set before any logging.
        /// </summary>
        private IStructuredLogEntry CreateShareLogEntry(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            return structuredLogging.Create(action, @object, trigger)
                .WithLorvinoIds(LorvinoDescriptor)
                .WithDetailedLorvinoInfo(LorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Sharing);
        }

        private void UpdateLorvinoDescriptorPrivacyAndCopyright(OnlinePrivacyLevels newPrivacy, bool newCopyright)
        {
            LorvinoDescriptor.Copyright = newCopyright;
            // The desktop privacy level depends on both values, so the online level alone is not
            // enough to derive it.
            LorvinoDescriptor.PrivacyLevel = newPrivacy.ToDesktopPrivacyLevel(newCopyright);
        }

        /// <summary>
        /// Uses the short canonical URL and falls back to an Oid-based address when sharing
        /// information is null or has no URL. The tracking query parameters are appended and the
        /// scheme is forced to HTTPS.
        /// </summary>
        private Uri InitializeCopyLink(SharingInformation sharingInfo)
        {
            var url = sharingInfo?.CanonicalLandingUrlShort;
            if (string.IsNullOrEmpty(url))
            {
                url = $"https://presentations.example/{LorvinoDescriptor.Oid}/";
            }

            return new Uri(url)
                    .AppendQuery(new Dictionary<string, string>
                    {
                        ["utm_campaign"] = "share",
                        ["utm_medium"] = "copy",
                        ["rc"] = "ex0share",
                    })
                    .WithHttpsScheme();
        }

        private void HandleEditorOpenStateChange(WindowId windowId)
        {
            // Child-window events are raised for any window; only this presentation's editor
            // window changes IsEditorOpen.
            if (WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid) == windowId)
            {
                NotifyOfPropertyChange(() => IsEditorOpen);
            }
        }

        private void HandleCurrentUserRemovedFromLorvino()
        {
            // The keyboard flag is cleared before the result is set so this close is not recorded
            // as a keyboard close; the action then sends the user back home.
            IsDialogClosedUsingTheKeyboard = false;
            DialogResult = ShareDialogUserAction.CloseInPresentAndReturnHome;
        }
    }
}
