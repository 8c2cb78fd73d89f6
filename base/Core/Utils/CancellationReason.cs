namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Why running work is cancelled.
    /// </summary>
    public enum CancellationReason
    {
        ApplicationExit,
        AppClosing,
        Migration,
        MigrationFailed,
        DownloadToPrezcon,
        Logout
    }
}
