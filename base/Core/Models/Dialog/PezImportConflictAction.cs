namespace JalleRio.Windows.Core.Models.Dialog
{
    public enum PezImportConflictAction
    {
        Cancel,
        Import,
        Open,
        OpenRemote
    }
}
