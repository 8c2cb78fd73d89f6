namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Why an export file could not be written.
    /// </summary>
    public enum ExportFileCreationError
    {
        Unknown,
        MissingAssets,
        TargetFolderAccessViolation,
        NoSpaceOnDisk,
        NoPermissionToWriteFile,
        NoAvailableStorageSpace,
        AssetNotFoundInRepo
    }
}
