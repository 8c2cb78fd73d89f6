using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// A presentation being opened in an editor, with what the initial state lookup found out about it.
    /// </summary>
    public class OpenLorvinoArgs
    {
        public ICefEditorViewModel EditorViewModel { get; set; }

        public LorvinoDescriptor LorvinoDescriptor { get; set; }

        public bool IsOnline { get; set; }

        /// <summary>
        /// The sync the presentation is due: an upload (also when the online details come along) or a download.
        /// </summary>
        public SyncAction SyncAction { get; set; }

        public SyncStatus SyncStatus { get; set; }

        /// <summary>
        /// Download for a copy due a download that was never synced with the online one, so how the
        /// two relate is not known.
        /// </summary>
        public SyncAction NextSyncAction { get; set; }

        public bool CanEdit => LorvinoDescriptor.CanEdit;

        public bool IsNotDownloaded => !LorvinoDescriptor.IsDownloaded;

        public bool IsOlderVersionDownloaded => LorvinoDescriptor.IsDownloaded && LorvinoDescriptor.SyncedVersion < LorvinoDescriptor.OnlineVersion;
    }
}
