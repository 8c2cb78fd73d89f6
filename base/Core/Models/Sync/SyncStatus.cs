namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// How the sync a presentation is due stands against its online copy.
    /// </summary>
    public enum SyncStatus
    {
        /// <summary>
        /// No sync is due.
        /// </summary>
        Completed,

        /// <summary>
        /// The sync is due and the online copy has not changed since the last one.
        /// </summary>
        NotCompleted,

        /// <summary>
        /// The online copy changed since the last sync as well.
        /// </summary>
        OutOfSync
    }
}
