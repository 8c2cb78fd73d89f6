namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Why an export file could not be written. The creator, the exporter and the failure dialog name the same
    /// errors differently; each name of an error has the same value.
    /// </summary>
    public enum ExportFileCreationError
    {
        Unknown,
        MissingAssets,
        TargetFolderAccessViolation,
        NoSpaceOnDisk,
        AssetNotFound = MissingAssets,
        AssetNotFoundInRepo = MissingAssets,
        NoPermissionToWriteFile = TargetFolderAccessViolation,
        NoAvailableStorageSpace = NoSpaceOnDisk
    }
}
