/*
 * Acts as the view model for an embedded-browser editor of one Lorvino document. It drives the
 * page by sending JavaScript snippets as JavascriptCall values to OnNext, and it relays
 * LorvinoOpeningMode values to its own subscriber list. When a descriptor is assigned, it
 * subscribes to privacy, title and reload-needed changes, which push state into the page, the
 * display name or the reload flags. When the connection comes back, coedit documents first request
 * a save and then ask the conflict checker whether to hide the sidebar, download, upload offline
 * changes or show the conflict sidebar. Other documents fall back to the base handling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    public class CoreEditorViewModel : CefEditorViewModel, ICoreEditorViewModel
    {
        private readonly ICoreCoeditConflictChecker coeditConflictChecker;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ICoreEditorStateMachine editorStateMachine;
        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly ISyncManager syncManager;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// Observers of opening modes; Subscribe adds to this list, and the OnNext, OnError and
        /// OnCompleted members below relay to it through list helpers.
        /// </summary>
        private readonly List<IObserver<LorvinoOpeningMode>> openModeObservers;

        /// <summary>
        /// Set to true when the descriptor's LorvinoReloadNeeded stream fires, and cleared by
        /// ReloadEditor after the base reload.
        /// </summary>
        public bool IsReloadNeeded { get; set; }

        public CoreEditorViewModel(IEditorClosingHandler<ICoreEditorViewModel> editorClosingHandler, IDialogDisplayer dialogDisplayer, IViewManager viewManager, ICoreCoeditConflictChecker coeditConflictChecker, IConnectionHealthChecker connectionHealthChecker, ICoreEditorStateMachine editorStateMachine, ILorvinoStore lorvinoStore, ILorvinoListViewModel lorvinoListViewModel, ISyncManager syncManager, IStructuredLogging structuredLogging, IThumbnailImageCache thumbnailImageCache, IDialogStackViewModel dialogStackViewModel, ISchedulerHelper schedulerHelper)
            : base(editorClosingHandler, dialogDisplayer, viewManager, connectionHealthChecker, thumbnailImageCache, dialogStackViewModel, schedulerHelper)
        {
            this.coeditConflictChecker = coeditConflictChecker;
            this.connectionHealthChecker = connectionHealthChecker;
            this.editorStateMachine = editorStateMachine;
            this.syncManager = syncManager;
            this.lorvinoStore = lorvinoStore;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.structuredLogging = structuredLogging;
            // Hands this instance to the closing handler so the handler is bound to this editor.
            editorClosingHandler.SetEditorViewModel(this);
            openModeObservers = new List<IObserver<LorvinoOpeningMode>>();
        }

        public override bool IsEditorVisible
        {
            get
            { 
                // Keeps the editor visible in both reload states even when the base says
                // otherwise; for example, with the base value false and the state ReloadNeeded,
                // the result is true.
                return base.IsEditorVisible || EditorDisplayState == EditorDisplayState.ReloadNeeded || EditorDisplayState == EditorDisplayState.ErrorWhileReloadNeeded;
            }
        }

        public IDisposable Subscribe(IObserver<LorvinoOpeningMode> observer)
        {
            return openModeObservers.SubscribeObserver(observer);
        }

        public void OnNext(LorvinoOpeningMode value)
        {
            openModeObservers.CallOnNexts(value);
        }

        void IObserver<LorvinoOpeningMode>.OnError(Exception error)
        {
            openModeObservers.CallOnErrors(error);
        }

        void IObserver<LorvinoOpeningMode>.OnCompleted()
        {
            openModeObservers.CallOnCompleted();
        }


        /// <summary>
        /// Runs after each descriptor change; with a null descriptor only the base step happens.
        /// Otherwise the editor-online flag is seeded from the current connection state and three
        /// subscriptions are registered through AddSubscription: a privacy change resends the local
        /// flag to the page, a title change copies the title to DisplayName, and a reload-needed
        /// signal sets IsReloadNeeded and the ReloadNeeded display state.
        /// </summary>
        protected override void AfterLorvinoDescriptorChanged()
        {
            base.AfterLorvinoDescriptorChanged();
            if (LorvinoDescriptor != null)
            {
                LorvinoDescriptor.LorvinoState.IsEditorOnline = connectionHealthChecker.IsOnline;
                AddSubscription(LorvinoDescriptor.OnPropertyChanges(x => x.PrivacyLevel)
                                            .Subscribe(_ => SetLorvinoToLocal()));
                AddSubscription(LorvinoDescriptor.OnPropertyChanges(x => x.Title)
                                               .Subscribe(_ => UpdateDisplayName()));
                AddSubscription(LorvinoDescriptor.LorvinoState.LorvinoReloadNeeded
                                               .Subscribe(_ =>
                                                          {
                                                              IsReloadNeeded = true;
                                                              EditorDisplayState = EditorDisplayState.ReloadNeeded;
                                                          }));
            }
        }

        public override void HandleConnectionRestored()
        {
            // Nothing to do without a descriptor; this check also covers
            // HandleConnectionRestoreInCoeditMode, which reads LorvinoDescriptor without its own
            // null check.
            if (LorvinoDescriptor == null)
            {
                return;
            }
            if (LorvinoDescriptor.LorvinoState.IsCoeditEnabled)
            {
                // The coedit task is not awaited but passed to IgnoreAllErrors, so this method
                // does not wait for the conflict check.
                HandleConnectionRestoreInCoeditMode().IgnoreAllErrors();
            }
            else
            {
                base.HandleConnectionRestored();
            }
        }

        public virtual async Task HandleConnectionRestoreInCoeditMode()
        {
            // Requires a non-null LorvinoDescriptor; a save is requested only when IsSaveNeeded is
            // set, and before the checker is asked about online changes.
            SaveLorvinoIfNeeded();
            var result = await coeditConflictChecker.CheckForOnlineChanges(LorvinoDescriptor);
            // Each non-conflict outcome hides the notification sidebar. Only NoConflict also tells
            // the page that the connection is back, while the download and upload outcomes log the
            // start and then hand this editor to the state machine.
            switch (result)
            {
                case CoreCoeditConflictState.NoConflict:
                    HideCoeditNotificationSidebar();
                    SignalConnectionStateChangesToEditor(true);
                    break;
                case CoreCoeditConflictState.DownloadOnlineVersion:
                    structuredLogging.Create(ActionLogFieldValues.DownloadStarted, ObjectLogFieldValues.CoeditChangesCannotBeUploaded, TriggerLogFieldValues.EditorCenter).WithLorvinoIds(LorvinoDescriptor).Log();
                    HideCoeditNotificationSidebar();
                    await editorStateMachine.StartDownloading(this);
                    break;
                case CoreCoeditConflictState.UploadOfflineVersion:
                    structuredLogging.Create(ActionLogFieldValues.UploadStarted, ObjectLogFieldValues.CoeditChangesCannotBeUploaded, TriggerLogFieldValues.EditorCenter).WithLorvinoIds(LorvinoDescriptor).Log();
                    HideCoeditNotificationSidebar();
                    await editorStateMachine.StartUploadingCoeditOfflineChanges(this);
                    break;
                case CoreCoeditConflictState.Conflict:
                    structuredLogging.Create(ActionLogFieldValues.ConflictResolutionOpen, ObjectLogFieldValues.CoeditChangesCannotBeUploaded, TriggerLogFieldValues.CoeditSidebar).WithLorvinoIds(LorvinoDescriptor).Log();
                    // The sidebar stays open, leaving the choice to the user; discarding local
                    // changes goes through DiscardLocalChangesOfCoeditLorvinoAsync.
                    ShowCoeditConflictSidebar();
                    break;
                // An unlisted state throws; when reached from HandleConnectionRestored, the
                // exception ends up in the task passed to IgnoreAllErrors.
                default:
                    throw new NotImplementedException($"CoeditConflictState.{result} is not implemented.");
            }
        }

        /// <summary>
        /// Logs the discard and then downloads the online version through the same state machine
        /// step as the DownloadOnlineVersion outcome.
        /// </summary>
        public async Task DiscardLocalChangesOfCoeditLorvinoAsync()
        {
            structuredLogging.Create(ActionLogFieldValues.CoeditOfflineUpdateDiscarded, ObjectLogFieldValues.CoeditChangesCannotBeUploaded, TriggerLogFieldValues.EditorCenter).WithLorvinoIds(LorvinoDescriptor).Log();
            await editorStateMachine.StartDownloading(this);
        }

        public void NotifyOtherEditorsAboutChanges()
        {
            OnNext(new JavascriptCall {Code = "document['main'].reloadEditorInCollab();"});
        }

        public virtual void SaveLorvinoIfNeeded()
        {
            // Reads LorvinoDescriptor without a null check, so a descriptor must be set; when
            // IsSaveNeeded is false, no call is sent.
            if (LorvinoDescriptor.LorvinoState.IsSaveNeeded)
            {
                OnNext(new JavascriptCall {Code = "document['main'].save();"});
            }
        }

        public virtual void StartRemotePresentation()
        {
            // The RemotePresentation mode is published to opening-mode observers before the page
            // is told to start the presentation.
            OnNext(LorvinoOpeningMode.RemotePresentation);
            var code = string.Format("document['main'].startRemotePresentation();");
            OnNext(new JavascriptCall { Code = code });
        }

        public virtual void SetLorvinoToLocal()
        {
            // The boolean is lowercased and quoted, so a local document sends
            // setLorvinoToLocal('true') and any other sends setLorvinoToLocal('false'); the page
            // receives a string, not a boolean.
            var code = $"document['main'].setLorvinoToLocal('{LorvinoDescriptor.IsCurrentlyLocal().ToString().ToLower()}');";
            OnNext(new JavascriptCall { Code = code });
        }

        public override void SignalConnectionStateChangesToEditor(bool state)
        {
            // The base handling runs first, then the page gets the same state as a quoted
            // lowercase string, for example hasConnection('false') when offline.
            base.SignalConnectionStateChangesToEditor(state);
            var code = $"document['main'].hasConnection('{state.ToString().ToLower()}');";
            OnNext(new JavascriptCall { Code = code });
        }

        public void ShowCoeditOfflineSidebar()
        {
            // The three sidebar methods call global page functions rather than members of
            // document['main'].
            OnNext(new JavascriptCall { Code = "showOfflineSidebar();" });
        }

        public virtual void ShowCoeditConflictSidebar()
        {
            OnNext(new JavascriptCall { Code = "showConflictSidebar();" });
        }

        public virtual void HideCoeditNotificationSidebar()
        {
            OnNext(new JavascriptCall { Code = "hideSidebar();" });
        }

        private void UpdateDisplayName()
        {
            // Called from the Title subscription, so DisplayName follows each title change.
            DisplayName = LorvinoDescriptor.Title;
        }

        public override void ReloadEditor()
        {
            // The flag is cleared only after the base reload returns; if the base throws,
            // IsReloadNeeded stays true.
            base.ReloadEditor();
            IsReloadNeeded = false;
        }

        public override void HandleEditorOpenRequest(LorvinoOpeningMode openingMode)
        {
            // Only RemotePresentation is acted on; every other opening mode is ignored here.
            if (openingMode == LorvinoOpeningMode.RemotePresentation)
            {
                StartRemotePresentation();
            }
        }
    }
}
