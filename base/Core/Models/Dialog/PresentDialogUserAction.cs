/*
 * The ways the present dialog can end; Close is the default value.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public enum PresentDialogUserAction
    {
        Close,
        Edit,
        PresentRemotely
    }
}
