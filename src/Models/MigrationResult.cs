/*
 * The outcomes of a migration run, including being stopped for lack of disk space.
 */
namespace Lorvino.Desktop.Models
{
    public enum MigrationResult
    {
        NoMigrationNeeded,
        Finished,
        Cancelled,
        NoDiskSpace
    }
}
