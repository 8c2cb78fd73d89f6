/*
 * Builds old workspace layouts on disk and runs a PD5LorvinoMigrationManager over them with all
 * three migrators. The checks cover what lands in the target store, which folders are renamed or
 * set aside, and what a second run reports. Layout writes the content files and the JSON
 * descriptors for one layout. CreateManager points the workspace root at the built layout and
 * sends the other path lookups to a real MigrationPathProvider. A disk-full case makes every
 * temporary-directory request throw, and checks that the run ends with NoDiskSpace and leaves
 * migration pending.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Pez;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.IO;
using Lorvino.Desktop.Utils.Migration;
using Lorvino.Desktop.Utils.Migration.Migrator;
using Xunit;

namespace Lorvino.Desktop.Tests.Migration
{
    public class MigrationTests
    {
        /// <summary>
        /// Alpha and Beta migrate in the 5.0.4 and 5.0.7 layouts. In latest only Alpha has a
        /// descriptor.json, so only Alpha migrates. The user-2 entry, Other, exists only in 5.0.4
        /// and never reaches the store.
        /// </summary>
        [Theory]
        [InlineData("5.0.4")]
        [InlineData("5.0.7")]
        [InlineData("latest")]
        public async Task OlderLayout_MovesIntoTheStore_CorruptedIsSetAside_SecondRunFindsNothing(string layout)
        {
            using (var world = new PezWorld())
            {
                var workspace = Layout(world, layout);
                var manager = CreateManager(world, workspace);

                await manager.MigrateAsync();

                Assert.Equal(MigrationResult.Finished, manager.LastMigrationResult);
                var migrated = world.TargetStore.LorvinoDescriptors.OrderBy(d => d.Title).ToList();
                Assert.Equal(layout == "latest" ? new[] { "Alpha" } : new[] { "Alpha", "Beta" }, migrated.Select(d => d.Title));
                foreach (var descriptor in migrated)
                {
                    Assert.Contains("<p>" + descriptor.Title + "</p>", await world.TargetStore.GetLorvinoXmlContent(descriptor.Lid));
                }

                // 5.0.4 marks each migrated presentation folder, so a becomes Migrated-a. The
                // later layouts rename the whole user folder to Migrated-user-1.
                var marked = layout == "5.0.4" ? Path.Combine(workspace, "prezis", "Migrated-a") : Path.Combine(workspace, "Migrated-user-1");
                Assert.True(Directory.Exists(marked));
                // Only in latest is b, which lacks descriptor.json, set aside as Corrupted-b
                // inside the renamed user folder.
                Assert.Equal(layout == "latest", Directory.Exists(Path.Combine(workspace, "Migrated-user-1", "prezis", "Corrupted-b")));

                await manager.MigrateAsync();

                // On a second run 5.0.4 still reports Finished, yet the descriptor count stays as
                // it was after the first run.
                Assert.Equal(layout == "5.0.4" ? MigrationResult.Finished : MigrationResult.NoMigrationNeeded, manager.LastMigrationResult);
                Assert.Equal(migrated.Count, world.TargetStore.LorvinoDescriptors.Count);
            }
        }

        [Fact]
        public async Task FullDisk_EndsWithNoDiskSpace_AndLeavesTheOldFolderForALaterRun()
        {
            using (var world = new PezWorld())
            {
                var workspace = Layout(world, "5.0.7");
                // Every temporary-directory request throws an IOException with that HResult, and
                // the manager turns this into NoDiskSpace.
                StoreFake.Behind(world.Target.Paths).Answer("GetTemporaryDirectory", arguments => { throw new IOException("Disk full", unchecked((int)0x80070070)); });
                var manager = CreateManager(world, workspace);

                await manager.MigrateAsync();

                Assert.Equal(MigrationResult.NoDiskSpace, manager.LastMigrationResult);
                Assert.Empty(world.TargetStore.LorvinoDescriptors);
                // Nothing was imported and the user still needs migration, so a later run can
                // start again from the untouched old folder.
                Assert.True(manager.IsMigrationNeeded(world.Target.User));
            }
        }

        /// <summary>
        /// Each content.xml gets a per-folder hash and its title in a paragraph, so the migrated
        /// XML can be matched to its title.
        /// </summary>
        private static string Layout(PezWorld world, string layout)
        {
            var workspace = Path.Combine(world.Target.Root, "Lorvino", "workspace");
            var prezis = layout == "5.0.4" ? Path.Combine(workspace, "prezis") : Path.Combine(workspace, "user-1", "prezis");
            var entries = new List<string>();
            // user-2's presentation is written only for 5.0.4, whose prezis folder is not split
            // per user.
            foreach (var (dir, title, owner) in new[] { ("a", "Alpha", "ada@example.com"), ("b", "Beta", "user-1"), ("c", "Other", "user-2") })
            {
                if (owner == "user-2" && layout != "5.0.4")
                {
                    continue;
                }

                var folder = Path.Combine(prezis, dir, "lorvino");
                world.Target.FileManager.WriteTextFileWithExceptions(folder, "content.xml", "<zuiprezi><hash>h-" + dir + "</hash><zui-table><object id=\"t\" type=\"text\"><p>" + title + "</p></object></zui-table></zuiprezi>");
                var descriptor = "{\"dir\":\"" + dir + "\",\"title\":\"" + title + "\",\"owner\":\"" + owner + "\"}";
                // The latest layout has no prezis.json and keeps its descriptors per folder; only
                // a gets one.
                if (layout == "latest" && dir == "a")
                {
                    world.Target.FileManager.WriteTextFileWithExceptions(folder, "descriptor.json", descriptor);
                }

                entries.Add(descriptor);
            }

            // The older layouts list every presentation in one prezis.json array inside the prezis
            // folder.
            if (layout != "latest")
            {
                world.Target.FileManager.WriteTextFileWithExceptions(prezis, "prezis.json", "[" + string.Join(",", entries) + "]");
            }

            return workspace;
        }

        private static PD5LorvinoMigrationManager CreateManager(PezWorld world, string workspace)
        {
            var fileManager = world.Target.FileManager;
            var real = new MigrationPathProvider(fileManager);
            // Only the workspace root is fixed. The other lookups go to the real provider, so the
            // migrators see the actual folder results.
            var paths = StoreFake.Of<IMigrationPathProvider>(fake => fake
                .Returns("get_LorvinoWorkspaceRoot", workspace)
                .Answer("GetIfSynced", arguments => real.GetIfSynced((string)arguments[0]))
                .Answer("GetLastDirectory", arguments => real.GetLastDirectory((string)arguments[0]))
                .Answer("GetNonMigratedOrCorruptedFolders", arguments => real.GetNonMigratedOrCorruptedFolders((string)arguments[0])));
            var logging = new MigrationLoggingHelper(world.Target.Logging);
            var importer = new PezStructureImporter(world.Target.Paths, world.Target.Preferences, world.XmlProcessor, fileManager, new SerializationHelper(), world.TargetStore,
                                                    world.Target.Thumbnails, StoreFake.Of<IConnectionHealthChecker>(), StoreFake.Of<IPdomServiceProvider>(), StoreFake.Of<IFontUpdater>(), world.MediaManager);
            var migrators = new ILorvinoMigrator[]
            {
                new Migrator_504_505_506(paths, fileManager, logging), new Migrator_507_508(paths, fileManager, logging), new Migrator_Latest(paths, fileManager, logging)
            };
            return new PD5LorvinoMigrationManager(paths, fileManager, world.Target.Preferences, world.TargetStore, logging, importer, migrators, new UserLorvinoFirstLoadingStatus(),
                                                  new LocalCancellationCoordinatorFactory(new GlobalCancellationCoordinator()), world.Target.I18n, world.Target.Paths);
        }
    }
}
