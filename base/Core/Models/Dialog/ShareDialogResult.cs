/*
 * Holds how the share dialog ended; left unset, Action reads as Close.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class ShareDialogResult : DialogResult
    {
        public ShareDialogUserAction Action { get; set; }
    }
}
