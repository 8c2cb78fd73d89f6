namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// The failure dialog's default button (export anyway) and fallback button (edit the presentation) go by the
    /// names the exporter acts on as well.
    /// </summary>
    public enum PezExportFailureAction
    {
        Cancel,
        ExportLocal,
        ExportWithoutLocalFiles,
        ExportAnyway = ExportLocal,
        TryAgain = ExportWithoutLocalFiles
    }
}
