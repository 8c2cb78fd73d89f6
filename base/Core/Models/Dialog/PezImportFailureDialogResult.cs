/*
 * Holds the import failure dialog's choice; left unset, it reads as Cancel.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class PezImportFailureDialogResult : DialogResult
    {
        public PezImportFailureAction SelectedAction { get; set; }
    }
}
