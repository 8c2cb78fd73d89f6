namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The nodes of the home screen, each showing a part of the presentations.
    /// </summary>
    public enum LorvinoListView
    {
        /// <summary>
        /// The local presentations and the synced ones that are not deleted.
        /// </summary>
        LocalAndNonDeletedSyncedPrezis,

        /// <summary>
        /// The presentations that stay on this machine.
        /// </summary>
        LocalPrezis,

        /// <summary>
        /// The presentations synced with the online account, deleted ones excepted.
        /// </summary>
        SyncedPrezis
    }
}
