/*
 * The ways the share dialog can end; OpenInPresenter has SharePublic's value, so the two cannot be
 * told apart.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public enum ShareDialogUserAction
    {
        Close,
        SharePublic,
        OpenInPresenter = SharePublic,
        CloseInPresentAndReturnHome,
        MovedToTrash
    }
}
