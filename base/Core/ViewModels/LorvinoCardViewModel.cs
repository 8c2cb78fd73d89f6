using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The card of one presentation: its thumbnail, title, folder, age, sync state and the state of
    /// its context menu. It follows the descriptor's changes and the opening and closing of editors.
    /// </summary>
    public abstract class LorvinoCardViewModel : PropertyChangedBase, ILorvinoCardViewModel, IDisposable
    {
        /// <summary>
        /// One step of the progress bar's animation.
        /// </summary>
        public static readonly TimeSpan ProgressAnimationDuration = TimeSpan.FromMilliseconds(250);

        public static readonly TimeSpan SuccessAnimationDuration = TimeSpan.FromSeconds(1);

        /// <summary>
        /// An import's progress shows at least this long, so a quick import does not just flash by.
        /// </summary>
        public static readonly TimeSpan MinimumImportElapsedTime = TimeSpan.FromSeconds(2);

        private readonly ILorvinoThumbnailLoader lorvinoThumbnailLoader;
        private readonly IPermissionHandler permissionHandler;
        private readonly ICustomIntervalFormatter customIntervalFormatter;
        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly IFolderStore folderStore;
        private readonly I18n i18n;
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        private bool isSyncing;
        private double syncProgress;
        private bool isSelected;
        private bool isMouseOver;
        private bool isContextMenuVisible;
        private bool isMoveToSyncedEnabled = true;
        private bool isFadedOut;
        private Uri thumbnail;

        /// <summary>
        /// The logging, connection checker, sync manager, string table, localization manager,
        /// cancellation coordinator and product capabilities are taken for the products' cards;
        /// the framework's part of the card needs none of them.
        /// </summary>
        protected LorvinoCardViewModel(LorvinoDescriptor lorvinoDescriptor,
                                       ILorvinoThumbnailLoader lorvinoThumbnailLoader,
                                       IPermissionHandler permissionHandler,
                                       IStructuredLogging structuredLogging,
                                       ICustomIntervalFormatter customIntervalFormatter,
                                       IConnectionHealthChecker connectionHealthChecker,
                                       ISyncManager syncManager,
                                       IChildWindowStatusMonitor childWindowStatusMonitor,
                                       I18n i18n,
                                       ILocalizationManager localizationManager,
                                       IFolderStore folderStore,
                                       ISchedulerHelper schedulerHelper,
                                       ILocalCancellationCoordinator cancellationCoordinatorForExit,
                                       IProductCapabilities productCapabilities)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            this.lorvinoThumbnailLoader = lorvinoThumbnailLoader;
            this.permissionHandler = permissionHandler;
            this.customIntervalFormatter = customIntervalFormatter;
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.folderStore = folderStore;
            this.i18n = i18n;
            this.thumbnail = this.lorvinoThumbnailLoader.GetThumbnailUri(lorvinoDescriptor);

            PropertyChangedEventHandler descriptorChanged = (sender, e) => HandleLorvinoDescriptorChanged(e.PropertyName);
            lorvinoDescriptor.PropertyChanged += descriptorChanged;
            this.subscriptions.Add(Disposable.Create(() => lorvinoDescriptor.PropertyChanged -= descriptorChanged));
            this.subscriptions.Add(this.childWindowStatusMonitor.ChildWindowOpened
                                       .Merge(this.childWindowStatusMonitor.ChildWindowClosed)
                                       .ObserveOn(schedulerHelper.UIScheduler)
                                       .Subscribe(_ => NotifyEditorStateChanged()));
            this.subscriptions.Add(syncManager.CommandStarted
                                       .Where(command => command.LorvinoDescriptor.Lid == lorvinoDescriptor.Lid)
                                       .SelectMany(command => command.Progress.StartWith(0d).Materialize())
                                       .ObserveOn(schedulerHelper.UIScheduler)
                                       .Subscribe(ShowSyncProgress));
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        public string Title => LorvinoDescriptor.Title;

        /// <summary>
        /// The image the card shows; null when the presentation has none yet.
        /// </summary>
        public Uri Thumbnail
        {
            get { return this.thumbnail; }
            private set { Set(ref this.thumbnail, value); }
        }

        /// <summary>
        /// How long ago the presentation was last changed, in words.
        /// </summary>
        public string LastModifiedText => this.customIntervalFormatter.GetCustomTranslatedIntervalText(LorvinoDescriptor.LastModifiedAtUtc);

        /// <summary>
        /// The name of the folder the presentation is filed in; null when it is in none.
        /// </summary>
        public string FolderName => LorvinoDescriptor.Fid == null ? null : this.folderStore.GetFolder(LorvinoDescriptor.Fid)?.Name;

        public bool IsEditorOpened => this.childWindowStatusMonitor.IsEditorOpened(LorvinoDescriptor.Lid);

        /// <summary>
        /// Set while the presentation is being synced.
        /// </summary>
        public bool IsSyncing
        {
            get { return this.isSyncing; }
            set
            {
                if (Set(ref this.isSyncing, value))
                {
                    NotifySyncStateChanged();
                }
            }
        }

        /// <summary>
        /// The percentage of the running sync done, from 0 to 100.
        /// </summary>
        public double SyncProgress
        {
            get { return this.syncProgress; }
            private set { Set(ref this.syncProgress, value); }
        }

        /// <summary>
        /// True when a newer version is online than the one synced to this machine, unless it is
        /// being synced now.
        /// </summary>
        public virtual bool IsOlderVersionDownloaded => LorvinoDescriptor.SyncedVersion < LorvinoDescriptor.OnlineVersion && IsSyncing == false;

        /// <summary>
        /// True for a presentation the user may look at and comment on but not edit.
        /// </summary>
        public virtual bool IsJustCommentable => !this.permissionHandler.CanEdit(LorvinoDescriptor);

        /// <summary>
        /// True for a presentation anyone can find online.
        /// </summary>
        public virtual bool IsDiscoverableLabelVisible => !LorvinoDescriptor.IsCurrentlyLocal()
                                                         && (LorvinoDescriptor.PrivacyLevel == DesktopPrivacyLevel.Public || LorvinoDescriptor.PrivacyLevel == DesktopPrivacyLevel.PublicReusable);

        public LorvinoSyncState SyncState
        {
            get
            {
                if (LorvinoDescriptor.IsLocal())
                {
                    return LorvinoSyncState.Local;
                }

                if (IsSyncing)
                {
                    return LorvinoSyncState.Syncing;
                }

                if (LorvinoDescriptor.IsCurrentlyLocal() || LorvinoDescriptor.IsRenamed || LorvinoDescriptor.Hash != LorvinoDescriptor.UploadedHash)
                {
                    return LorvinoSyncState.WaitingForUpload;
                }

                return IsOlderVersionDownloaded ? LorvinoSyncState.OlderVersionDownloaded : LorvinoSyncState.UpToDate;
            }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { Set(ref this.isSelected, value); }
        }

        /// <summary>
        /// Set by the view while the pointer is over the card.
        /// </summary>
        public bool IsMouseOver
        {
            get { return this.isMouseOver; }
            set
            {
                if (Set(ref this.isMouseOver, value))
                {
                    NotifyOfPropertyChange(() => IsThumbnailBlurred);
                    NotifyOfPropertyChange(() => IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable);
                }
            }
        }

        public virtual bool IsContextMenuVisible
        {
            get { return this.isContextMenuVisible; }
            set
            {
                if (Set(ref this.isContextMenuVisible, value))
                {
                    NotifyOfPropertyChange(() => IsThumbnailBlurred);
                    NotifyOfPropertyChange(() => IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable);
                    NotifyOfPropertyChange(() => IsProgressVisible);
                }
            }
        }

        /// <summary>
        /// The thumbnail is blurred under the card's buttons and menu.
        /// </summary>
        public bool IsThumbnailBlurred => IsMouseOver || IsContextMenuVisible;

        /// <summary>
        /// An editor action (open, present) can start unless the presentation is syncing or its
        /// editor is open already.
        /// </summary>
        public bool IsAnyEditorActionAvailable => !IsSyncing && !IsEditorOpened;

        public bool IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable => (IsMouseOver || IsContextMenuVisible) && IsAnyEditorActionAvailable;

        /// <summary>
        /// The sync progress shows unless the context menu covers it.
        /// </summary>
        public bool IsProgressVisible => IsSyncing && !IsContextMenuVisible;

        /// <summary>
        /// The entries of the card's menu, made anew on each read and raised as changed each time it opens.
        /// </summary>
        public IReadOnlyList<LorvinoCardMenuItem> ContextMenuItems => CreateContextMenuItems();

        public void SetContextMenuVisible(bool isVisible)
        {
            if (isVisible)
            {
                NotifyOfPropertyChange(() => ContextMenuItems);
            }

            IsContextMenuVisible = isVisible;
        }

        public bool IsMoveToSyncedEnabled
        {
            get { return this.isMoveToSyncedEnabled; }
            set { Set(ref this.isMoveToSyncedEnabled, value); }
        }

        /// <summary>
        /// The card is faded out while its presentation is being moved.
        /// </summary>
        public bool IsFadedOut
        {
            get { return this.isFadedOut; }
            private set { Set(ref this.isFadedOut, value); }
        }

        public Task StartFadeTransitionAsync()
        {
            IsFadedOut = true;
            return Task.CompletedTask;
        }

        public Task FinishFadeTransitionAsync()
        {
            IsFadedOut = false;
            return Task.CompletedTask;
        }

        public void ResetFadeTransition()
        {
            IsFadedOut = false;
        }

        public void Dispose()
        {
            this.subscriptions.Dispose();
        }

        /// <summary>
        /// The available exporters, sharing and the move between this machine and the account, taken from IoC.
        /// </summary>
        private IReadOnlyList<LorvinoCardMenuItem> CreateContextMenuItems()
        {
            var descriptor = LorvinoDescriptor;
            var items = IoC.GetAll<ILorvinoFileExporter>()
                           .Where(exporter => (exporter as IFunctionality)?.IsAvailable != false)
                           .Select(exporter => new LorvinoCardMenuItem(this.i18n.CardMenuExportTo(exporter.TargetName).Value, () => exporter.ExportLorvinoFileAsync(descriptor)))
                           .ToList();
            var share = IoC.Get<ILorvinoShareFunctionality>("ILorvinoShareFunctionality");
            if (share.IsAvailable)
            {
                items.Add(new LorvinoCardMenuItem(this.i18n.CardMenuShare.Value, () => share.ShareLorvinoAsync(descriptor)));
            }

            var relocator = IoC.Get<ILorvinoRelocator>("ILorvinoRelocator");
            if (relocator.IsAvailable)
            {
                items.Add(descriptor.IsLocal()
                              ? new LorvinoCardMenuItem(this.i18n.CardMenuMoveToSynced.Value, () => relocator.MoveToSyncedAsync(descriptor))
                              : new LorvinoCardMenuItem(this.i18n.CardMenuMoveToLocal.Value, () => relocator.MoveToLocalAsync(descriptor)));
            }

            return items;
        }

        private void ShowSyncProgress(Notification<double> progress)
        {
            IsSyncing = progress.Kind == NotificationKind.OnNext;
            if (IsSyncing)
            {
                SyncProgress = progress.Value;
            }
        }

        private void RefreshThumbnail()
        {
            Thumbnail = this.lorvinoThumbnailLoader.GetThumbnailUri(LorvinoDescriptor);
        }

        private void HandleLorvinoDescriptorChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(LorvinoDescriptor.Title):
                    NotifyOfPropertyChange(() => Title);
                    break;
                case nameof(LorvinoDescriptor.ThumbnailUrl):
                    RefreshThumbnail();
                    break;
                case nameof(LorvinoDescriptor.LastModifiedAt):
                    NotifyOfPropertyChange(() => LastModifiedText);
                    break;
                case nameof(LorvinoDescriptor.Fid):
                    NotifyOfPropertyChange(() => FolderName);
                    break;
                case nameof(LorvinoDescriptor.OwnerId):
                case nameof(LorvinoDescriptor.CanEdit):
                    NotifyOfPropertyChange(() => IsJustCommentable);
                    break;
                case nameof(LorvinoDescriptor.PrivacyLevel):
                case nameof(LorvinoDescriptor.Oid):
                    NotifyOfPropertyChange(() => IsDiscoverableLabelVisible);
                    NotifySyncStateChanged();
                    break;
                case nameof(LorvinoDescriptor.SyncedVersion):
                case nameof(LorvinoDescriptor.OnlineVersion):
                case nameof(LorvinoDescriptor.IsDownloaded):
                case nameof(LorvinoDescriptor.Hash):
                case nameof(LorvinoDescriptor.UploadedHash):
                case nameof(LorvinoDescriptor.IsRenamed):
                case nameof(LorvinoDescriptor.ForceSynchronization):
                    NotifySyncStateChanged();
                    break;
            }
        }

        private void NotifySyncStateChanged()
        {
            NotifyOfPropertyChange(() => IsOlderVersionDownloaded);
            NotifyOfPropertyChange(() => SyncState);
            NotifyOfPropertyChange(() => IsAnyEditorActionAvailable);
            NotifyOfPropertyChange(() => IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable);
            NotifyOfPropertyChange(() => IsProgressVisible);
        }

        private void NotifyEditorStateChanged()
        {
            NotifyOfPropertyChange(() => IsEditorOpened);
            NotifyOfPropertyChange(() => IsAnyEditorActionAvailable);
            NotifyOfPropertyChange(() => IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable);
        }
    }
}
