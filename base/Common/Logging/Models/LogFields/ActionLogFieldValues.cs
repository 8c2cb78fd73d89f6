/*
 * The values a log entry's action field can take. Lower-case import and open are members separate
 * from Import and Open, because C# names are case-sensitive.
 */
namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of the action field of a structured log entry.
    /// </summary>
    public enum ActionLogFieldValues
    {
        /// <summary>
        /// Members get implicit values from 0 in declaration order, so inserting one shifts every
        /// later number.
        /// </summary>
        Apply,
        ChangeSoftware,
        Click,
        CoeditOfflineUpdateDiscarded,
        Compare,
        Completed,
        ConflictKeepBoth,
        ConflictKeepOfflineLorvino,
        ConflictKeepOnlineLorvino,
        ConflictResolutionOpen,
        Copy,
        DisplayUpdateGui,
        DownloadStarted,
        Error,
        Import,
        Initiated,
        KeepMyVersions,
        Load,
        LorvinoUploadVersionInfo,
        MakeACopy,
        MakeACopySuccess,
        Open,
        RemindMeLater,
        Share,
        ShowConflictDialog,
        SpeedTestResult,
        Update,
        UploadStarted,
        import,
        open
    }
}
