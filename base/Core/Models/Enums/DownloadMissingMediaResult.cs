namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// Whether an online media file a presentation needs is in its media library after the download attempt.
    /// </summary>
    public enum DownloadMissingMediaResult
    {
        AlreadyAvailable,
        Downloaded,
        Failed
    }
}
