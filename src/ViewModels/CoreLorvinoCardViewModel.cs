/*
 * Card view model for a single Lorvino item that fixes two flags to false, derives whether the
 * local copy is outdated from the descriptor's synced and online versions, and tracks context menu
 * visibility with a counter rather than a plain flag. Every change to that counter re-raises
 * change notifications for the visibility-dependent properties so bound views re-read them.
 */
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.ViewModels;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    /// <summary>
    /// Exported through MEF under the ILorvinoCardViewModel contract, so consumers resolve this
    /// subclass when they ask for that interface.
    /// </summary>
    [Export(typeof(ILorvinoCardViewModel))]
    public class CoreLorvinoCardViewModel : LorvinoCardViewModel
    {
        /// <summary>
        /// Number of outstanding "visible" sets on IsContextMenuVisible that no "hidden" set has
        /// yet matched; it never goes below zero.
        /// </summary>
        private int contextMenuVisibleCount;

        public CoreLorvinoCardViewModel(LorvinoDescriptor lorvinoDescriptor, 
                                      ILorvinoThumbnailLoader lorvinoThumbnailLoader,
                                      IPermissionHandler permissionHandler,
                                      IStructuredLogging structuredLogging,
                                      ICustomIntervalFormatter customIntervalFormatter,
                                      IConnectionHealthChecker connectionHealthChecker,
                                      ISyncManager syncManager,
                                      IChildWindowStatusMonitor childWindowStatusMonitor,
                                      I18n i18n, 
                                      ILocalizationManager localizationManager, IFolderStore folderStore, ISchedulerHelper schedulerHelper, 
                                      ILocalCancellationCoordinator cancellationCoordinatorForExit, IProductCapabilities productCapabilities)
            : base(lorvinoDescriptor, lorvinoThumbnailLoader, permissionHandler, structuredLogging, customIntervalFormatter, connectionHealthChecker, syncManager, childWindowStatusMonitor, i18n, localizationManager, folderStore, schedulerHelper, cancellationCoordinatorForExit, productCapabilities)
        {
        }

        /// <summary>
        /// Example: with SyncedVersion 3, OnlineVersion 5, IsSyncing false and IsDownloaded true,
        /// this yields true; it turns false while a sync runs or when the versions are equal.
        /// </summary>
        public override bool IsOlderVersionDownloaded { get { return LorvinoDescriptor.SyncedVersion < LorvinoDescriptor.OnlineVersion && IsSyncing == false && LorvinoDescriptor.IsDownloaded; } }

        /// <summary>
        /// Is always false in Core.
        /// </summary>
        public override bool IsJustCommentable { get { return false; } }

        /// <summary>
        /// Is always false in Core.
        /// </summary>
        public override bool IsDiscoverableLabelVisible { get { return false; } }

        /// <summary>
        /// Each true increments and each false decrements, not below zero; the menu counts as
        /// visible while the count is above zero.
        /// </summary>
        public override bool IsContextMenuVisible
        {
            get { return contextMenuVisibleCount > 0; }
            set
            {
                // Example: true, true, false leaves the count at 1, so the menu still counts as
                // visible until a second false arrives.
                if (value == true)
                {
                    contextMenuVisibleCount++;
                }
                else if (contextMenuVisibleCount > 0)
                {
                    contextMenuVisibleCount--;
                }

                // These four notifications are raised on every set, including a false set at zero
                // that leaves the count unchanged, so bindings always re-read the dependent
                // values.
                NotifyOfPropertyChange(() => IsContextMenuVisible);
                NotifyOfPropertyChange(() => IsThumbnailBlurred);
                NotifyOfPropertyChange(() => IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable);
                NotifyOfPropertyChange(() => IsProgressVisible);
            }
        }
    }
}
