/*
 * The two choices the user can make in the update prompt.
 */
namespace Lorvino.Desktop.Models.Update
{
    public enum UpdateViewResult
    {
        RemindMeLater,
        Update
    }
}
