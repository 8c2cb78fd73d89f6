/*
 * The states shown while checking for and downloading an update.
 */
namespace Lorvino.Desktop.Models.Update
{
    public enum CheckForUpdateStatus
    {
        CheckingAppCast,
        NoUpdateFound,
        DownloadingUpdate,
        DownloadFailed
    }
}
