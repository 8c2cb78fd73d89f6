/*
 * Holds how the present dialog ended; left unset, Action reads as Close.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class PresentDialogResult : DialogResult
    {
        public PresentDialogUserAction Action { get; set; }
    }
}
