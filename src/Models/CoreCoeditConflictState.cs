/*
 * The four outcomes of a co-edit check: no conflict, take the online copy, push the offline copy,
 * or a real conflict.
 */
namespace Lorvino.Desktop.Models
{
    public enum CoreCoeditConflictState
    {
        NoConflict,
        DownloadOnlineVersion,
        UploadOfflineVersion,
        Conflict
    }
}
