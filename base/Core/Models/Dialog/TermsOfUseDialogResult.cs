/*
 * Records whether the user accepted the terms; it is set in the constructor and read-only
 * afterwards.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class TermsOfUseDialogResult : DialogResult
    {
        public TermsOfUseDialogResult(bool isAccepted)
        {
            IsAccepted = isAccepted;
        }

        public bool IsAccepted { get; }
    }
}
