namespace JalleRio.Windows.Core.Models.Dialog
{
    public enum PezImportFailureAction
    {
        Cancel,
        ImportAnyway,
        ImportWithoutLocalFiles
    }
}
