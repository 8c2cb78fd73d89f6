namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// OpenRemote is the import session's name of the dialog's Open (open the presentation already here).
    /// </summary>
    public enum PezImportConflictAction
    {
        Cancel,
        Import,
        Open,
        OpenRemote = Open
    }
}
