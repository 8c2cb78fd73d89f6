namespace JalleRio.Windows.Core.Models.Logging
{
    /// <summary>
    /// The share_dialog_open_source log field: a share dialog opened anew, or from the one shown in the editor.
    /// </summary>
    public enum ShareDialogOpenSource
    {
        New,
        Current
    }
}
