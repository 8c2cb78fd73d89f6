namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// The button the export dialog was closed with; DefaultButton confirms the export.
    /// </summary>
    public class ExportPresentationDialogResult : DialogResult
    {
        public CommonUserAction Action { get; set; }
    }
}
