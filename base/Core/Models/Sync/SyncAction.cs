namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// What a sync does with a presentation.
    /// </summary>
    public enum SyncAction
    {
        None,
        Upload,

        /// <summary>
        /// The local content goes up; only the details of the newer online version are taken.
        /// </summary>
        UploadWithMetadataOnly,
        Download,
        Share
    }
}
