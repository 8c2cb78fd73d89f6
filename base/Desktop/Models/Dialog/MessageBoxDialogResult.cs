using JalleRio.Windows.Core.Models.Dialog;

namespace JalleRio.Windows.Desktop.Models.Dialog
{
    /// <summary>
    /// The button a message box was closed with.
    /// </summary>
    public class MessageBoxDialogResult : DialogResult
    {
        public CommonUserAction Action { get; set; }
    }
}
