/*
 * A MEF-exported provider of migration paths. It gives the profile, storage and workspace roots,
 * whether a directory is synced, the user folders that are not migrated or are corrupted, and the
 * last directory of a folder.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces.Migration
{
    [InheritedExport]
    public interface IMigrationPathProvider
    {
        string ProfileFolder { get; }

        string LorvinoStorageRoot { get; }

        string LorvinoWorkspaceRoot { get; }

        bool GetIfSynced(string directory);

        IEnumerable<string> GetNonMigratedOrCorruptedFolders(string userFolder);

        string GetLastDirectory(string folder);
    }
}
