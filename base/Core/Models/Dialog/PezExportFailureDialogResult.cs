/*
 * Holds the export failure dialog's choice; left unset, it reads as Cancel.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class PezExportFailureDialogResult : DialogResult
    {
        public PezExportFailureAction SelectedAction { get; set; }
    }
}
