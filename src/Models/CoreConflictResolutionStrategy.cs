/*
 * The user's choices for a sync conflict: cancel, keep both, or keep only the online or only the
 * offline version.
 */
namespace Lorvino.Desktop.Models
{
    public enum CoreConflictResolutionStrategy
    {
        Cancel,
        KeepBoth,
        KeepOnlineVersion,
        KeepOfflineVersion
    }
}
