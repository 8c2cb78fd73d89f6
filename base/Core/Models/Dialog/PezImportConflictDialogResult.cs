/*
 * Holds the import conflict dialog's choice; left unset, it reads as Cancel.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class PezImportConflictDialogResult : DialogResult
    {
        public PezImportConflictAction SelectedAction { get; set; }
    }
}
