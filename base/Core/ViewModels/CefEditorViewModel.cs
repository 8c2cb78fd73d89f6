using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The editor of one presentation: its display state, the scripts for the page, the connection
    /// state it tells the page, and closing through the closing handler once the changes are saved.
    /// Derived classes implement ICefEditorViewModel with the opening-mode observers.
    /// </summary>
    public abstract class CefEditorViewModel : ScreenBase, IObserver<JavascriptCall>
    {
        private readonly IEditorClosingHandler editorClosingHandler;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly Subject<JavascriptCall> javascriptCalls = new Subject<JavascriptCall>();
        private readonly IDisposable connectionSubscription;
        private CompositeDisposable subscriptions = new CompositeDisposable();
        private LorvinoDescriptor lorvinoDescriptor;
        private EditorDisplayState editorDisplayState;

        protected CefEditorViewModel(IEditorClosingHandler editorClosingHandler, IDialogDisplayer dialogDisplayer, IViewManager viewManager, IConnectionHealthChecker connectionHealthChecker, IThumbnailImageCache thumbnailImageCache, IDialogStackViewModel dialogStackViewModel, ISchedulerHelper schedulerHelper)
        {
            this.editorClosingHandler = editorClosingHandler;
            this.schedulerHelper = schedulerHelper;
            this.connectionSubscription = connectionHealthChecker.StatusChanged
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(isOnline =>
                {
                    if (isOnline)
                    {
                        HandleConnectionRestored();
                    }
                    else
                    {
                        SignalConnectionStateChangesToEditor(false);
                    }
                });
        }

        public LorvinoDescriptor LorvinoDescriptor
        {
            get { return lorvinoDescriptor; }
            set
            {
                if (Set(ref lorvinoDescriptor, value))
                {
                    subscriptions.Dispose();
                    subscriptions = new CompositeDisposable();
                    DisplayName = value?.Title;
                    NotifyOfPropertyChange(nameof(WindowId));
                    NotifyOfPropertyChange(nameof(LorvinoTitle));
                    AfterLorvinoDescriptorChanged();
                }
            }
        }

        public WindowId WindowId => WindowId.CreateLorvinoWindowId(LorvinoDescriptor?.Lid);

        public string LorvinoTitle => LorvinoDescriptor?.Title;

        public EditorDisplayState EditorDisplayState
        {
            get { return editorDisplayState; }
            set
            {
                if (Set(ref editorDisplayState, value))
                {
                    NotifyOfPropertyChange(nameof(IsEditorVisible));
                    NotifyOfPropertyChange(nameof(DownloadText));
                }
            }
        }

        public virtual EditorDisplayState LorvinoLoadingDisplayState => EditorDisplayState.Loading;

        public virtual bool IsEditorVisible => EditorDisplayState == EditorDisplayState.Opened || EditorDisplayState == EditorDisplayState.Loaded || EditorDisplayState == EditorDisplayState.UploadStarted;

        /// <summary>
        /// What the view shows while the page is hidden.
        /// </summary>
        public string DownloadText => IsEditorVisible ? null : EditorDisplayState == EditorDisplayState.Downloading ? "Downloading..." : EditorDisplayState == EditorDisplayState.SyncPending ? "Syncing..." : "Opening...";

        public IObservable<JavascriptCall> JavascriptCalls => javascriptCalls;

        public void OnNext(JavascriptCall value)
        {
            javascriptCalls.OnNext(value);
        }

        void IObserver<JavascriptCall>.OnError(Exception error)
        {
            javascriptCalls.OnError(error);
        }

        void IObserver<JavascriptCall>.OnCompleted()
        {
            javascriptCalls.OnCompleted();
        }

        /// <summary>
        /// The subscription lasts as long as the presentation stays the editor's.
        /// </summary>
        protected void AddSubscription(IDisposable subscription)
        {
            subscriptions.Add(subscription);
        }

        protected virtual void AfterLorvinoDescriptorChanged()
        {
        }

        public virtual void HandleConnectionRestored()
        {
            SignalConnectionStateChangesToEditor(true);
        }

        public virtual void SignalConnectionStateChangesToEditor(bool state)
        {
            if (LorvinoDescriptor != null)
            {
                LorvinoDescriptor.LorvinoState.IsEditorOnline = state;
            }
        }

        /// <summary>
        /// Shows the page again and has it load the presentation anew.
        /// </summary>
        public virtual void ReloadEditor()
        {
            EditorDisplayState = EditorDisplayState.Opened;
            OnNext(new JavascriptCall { Code = "location.reload();" });
        }

        public virtual void HandleEditorOpenRequest(LorvinoOpeningMode openingMode)
        {
        }

        /// <summary>
        /// A download ends by giving the synced version and, for a first download, marking it downloaded.
        /// </summary>
        public void SubscribeToLorvinoDescriptorForDownloadAndLoadStatus(Action onDownloaded)
        {
            LorvinoDescriptor descriptor = LorvinoDescriptor;
            RunOnce(descriptor.OnPropertyChanges(x => x.SyncedVersion).Select(_ => descriptor.IsDownloaded)
                .Merge(descriptor.OnPropertyChanges(x => x.IsDownloaded)), onDownloaded);
        }

        public void SubscribeToLorvinoDescriptorForUploadStatus(Action onUploaded)
        {
            LorvinoDescriptor descriptor = LorvinoDescriptor;
            RunOnce(descriptor.OnPropertyChanges(x => x.UploadedHash).Select(uploadedHash => uploadedHash == descriptor.Hash), onUploaded);
        }

        public override Task<bool> CanCloseAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.FromResult(editorClosingHandler.CanClose());
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                connectionSubscription.Dispose();
                subscriptions.Dispose();
                javascriptCalls.OnCompleted();
            }
        }

        private void RunOnce(IObservable<bool> isDone, Action action)
        {
            AddSubscription(isDone.FirstAsync(done => done).ObserveOn(schedulerHelper.UIScheduler).Subscribe(_ => action()));
        }
    }
}
