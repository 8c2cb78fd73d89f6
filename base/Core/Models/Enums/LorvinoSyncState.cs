namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// Where a presentation stands with the online account, as its card shows it.
    /// </summary>
    public enum LorvinoSyncState
    {
        /// <summary>
        /// It stays on this machine and never syncs.
        /// </summary>
        Local,

        /// <summary>
        /// It is being synced now.
        /// </summary>
        Syncing,

        /// <summary>
        /// It has changes (or a new title) this machine has not uploaded yet, or it was never uploaded.
        /// </summary>
        WaitingForUpload,

        /// <summary>
        /// A newer version is online than the one on this machine.
        /// </summary>
        OlderVersionDownloaded,

        /// <summary>
        /// This machine and the online account have the same version.
        /// </summary>
        UpToDate
    }
}
