/*
 * Carries how the user ended the licence dialog; the action is set in the constructor and cannot
 * change afterwards.
 */
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Models.Dialog
{
    public class LicenseDialogResult : DialogResult
    {
        public LicenseDialogResult(LicenseDialogUserAction userAction)
        {
            UserAction = userAction;
        }

        public LicenseDialogUserAction UserAction { get; }
    }
}
