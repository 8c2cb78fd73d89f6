/*
 * Supplies the rule table that the base InitialEditorStateLookup uses to choose an editor's first
 * display state: each entry pairs a predicate over OpenLorvinoArgs with a function that gives the
 * state. Local copies, shares and offline cases lead to the view model's loading state. Pending or
 * out-of-sync uploads lead to SyncPending or UploadConflict. Missing or older downloads lead to a
 * download, a remote fetch or an offline copy, depending on connectivity and edit rights.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using JalleRio.Windows.Common.Interfaces.Platform;

using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Desktop.Utils.Lorvino
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreInitialEditorStateLookup : InitialEditorStateLookup
    {
        public CoreInitialEditorStateLookup(IConnectionHealthChecker connectionHealthChecker, ISyncCommandManager syncCommandManager)
            : base(connectionHealthChecker, syncCommandManager)
        {
        }

        /// <summary>
        /// Each key is a separate lambda instance, so no two rules collide as keys even when their
        /// conditions overlap. Several rules can match the same args: offline with an older version
        /// and no edit right matches both its own rule and the final !IsOnline rule, and both give
        /// the loading state.
        /// </summary>
        public override Dictionary<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>> Initialize()
        {
            return new Dictionary<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>>
            {
                { x => x.LorvinoDescriptor.IsCurrentlyLocal(), x => x.EditorViewModel.LorvinoLoadingDisplayState },
                { x => x.SyncAction == SyncAction.Share, x => x.EditorViewModel.LorvinoLoadingDisplayState },
                { x => x.SyncAction == SyncAction.Upload && x.SyncStatus == SyncStatus.NotCompleted, x => EditorDisplayState.SyncPending },
                { x => x.SyncAction == SyncAction.Upload && x.SyncStatus == SyncStatus.OutOfSync, x => EditorDisplayState.UploadConflict },
                { x => x.IsNotDownloaded && x.IsOnline, x => EditorDisplayState.StartDownloadingLorvino },
                { x => x.NextSyncAction == SyncAction.Download && x.IsOnline, x => EditorDisplayState.FetchingRemoteLorvino },
                { x => x.IsOlderVersionDownloaded && x.CanEdit && x.IsOnline, x => EditorDisplayState.StartDownloadingLorvino },
                { x => x.IsOlderVersionDownloaded && x.CanEdit && !x.IsOnline, x => EditorDisplayState.OpenOfflineCopy },
                { x => x.IsOlderVersionDownloaded && !x.CanEdit && x.IsOnline, x => EditorDisplayState.UpdatingOnlineLorvino },
                { x => x.IsOlderVersionDownloaded && !x.CanEdit && !x.IsOnline, x => x.EditorViewModel.LorvinoLoadingDisplayState },
                { x => !x.IsOnline, x => x.EditorViewModel.LorvinoLoadingDisplayState },
            };
        }
    }
}
