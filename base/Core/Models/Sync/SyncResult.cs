namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// How a sync command ended.
    /// </summary>
    public enum SyncResult
    {
        Succeeded,
        Failed,
        Cancelled,

        /// <summary>
        /// The online copy changed since the last upload: a conflict to resolve.
        /// </summary>
        HashCheckFailed
    }
}
