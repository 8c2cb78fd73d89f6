namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The step an update session has reached.
    /// </summary>
    public enum ApplicationUpdateEventType
    {
        CheckingForUpdate,
        NoUpdateFound,
        DownloadingUpdate,
        UpdateDownloaded,
        UpdateFailed
    }
}
