namespace JalleRio.Windows.Core.Models.Dialog
{
    public enum PezExportFailureAction
    {
        Cancel,
        TryAgain,
        ExportAnyway,
        ExportLocal,
        ExportWithoutLocalFiles
    }
}
