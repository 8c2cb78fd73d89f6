namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// ImportAnyway is the importer's name of the dialog's ImportWithoutLocalFiles.
    /// </summary>
    public enum PezImportFailureAction
    {
        Cancel,
        ImportWithoutLocalFiles,
        ImportAnyway = ImportWithoutLocalFiles
    }
}
