/*
 * Moves one synced presentation to local storage through a LorvinoRelocator, then moves it back.
 * The relocator is wired to a real store, list, counters, remover and copier. After each move the
 * test checks the store, the list view models, the counters, the list filter and the calls seen by
 * the sync manager. The move back is also checked through a second store that reads from disk.
 */
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.Lorvino;
using OnlineService;
using Xunit;

namespace Lorvino.Desktop.Tests.Follow
{
    public class LorvinoRelocatorTests
    {
        [Fact]
        public async Task SyncedPresentation_MovedToThisMachineAndBack_IsCopiedOutOfSyncThenQueuedForSyncAgain()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                var synced = world.SyncedDescriptor("budget", "Budget");
                await store.AddAndSaveLorvinoDescriptorAsync(synced);
                await store.SaveLorvinoXmlAsync(synced.Lid, "<zuiprezi>budget</zuiprezi>");
                var list = world.CreateList();
                list.LoadLorvinoDescriptors(new[] { synced });
                // The descriptor was saved and listed directly rather than through the relocator,
                // so the counter is set to 1 by hand. The moves then show up as synced going 1 to
                // 0 to 1 and local going 0 to 1 to 0.
                world.Counts.SyncedLorvinoCount = 1;
                var syncManager = StoreFake.Of<ISyncManager>();
                var relocator = new LorvinoRelocator(StoreFake.Of<IStructuredLogging>(),
                    StoreFake.Of<IConnectionHealthChecker>(fake => fake.Returns("get_IsOnline", true)),
                    syncManager, world.FilterProvider,
                    new LorvinoRemover(store, list, new UnneededRemoteLorvinoRemover(OnlineServiceAt.Folder<LorvinoService>(world.Root)), world.Counts, world.Counts, world.Counts, world.Preferences),
                    world.Counts, world.Counts,
                    list, store, new LorvinoCopier(store, world.Paths, world.FileManager, new SerializationHelper(), world.Logging, world.I18n, list, world.Counts, world.Counts, world.Counts, world.Preferences));

                await relocator.MoveToLocalAsync(synced);

                // CallsOf yields one argument array per call. Single proves the restriction was
                // asked for exactly once, and index 0 of that array is the Lid it was asked for.
                Assert.Equal(synced.Lid, (Lid)StoreFake.Behind(syncManager).CallsOf("RestrictLorvinoFromSynchronizationAsync").Single()[0]);
                LorvinoDescriptor local = store.LorvinoDescriptors.Single();
                // A different Lid shows that the local presentation is a new copy, not the synced
                // descriptor relabelled. The title and XML checks below show that its content came
                // along.
                Assert.NotEqual(synced.Lid, local.Lid);
                Assert.Equal("Budget", local.Title);
                Assert.True(local.IsLocal());
                Assert.Equal("<zuiprezi>budget</zuiprezi>", await store.GetLorvinoXmlContent(local.Lid));
                Assert.Equal(0, world.Counts.SyncedLorvinoCount);
                Assert.Equal(1, world.Counts.LocalLorvinoCount);
                // Assert.Same rather than Equal: the list's view model must hold the very object
                // the store kept, not an equal copy.
                Assert.Same(local, list.GetViewModel(local.Lid).LorvinoDescriptor);

                await relocator.MoveToSyncedAsync(local);

                // A second store initialized from the same world reads only what was written.
                // ForceSynchronization being true there shows it was saved, not only set in
                // memory.
                var reloaded = world.CreateStore();
                await reloaded.Initialize();
                Assert.True(reloaded.GetByLidOrOid(local.Lid, null).ForceSynchronization);
                // Unlike the first move, the move back makes no copy: the priority synchronization
                // request carries the same local descriptor object.
                Assert.Same(local, StoreFake.Behind(syncManager).CallsOf("AddPrioritySynchronizationAsync").Single()[0]);
                // After the move back, the filter is switched to the synced list and the moved
                // item is selected in it.
                Assert.Equal(LorvinoListView.SyncedPrezis, world.FilterProvider.CurrentFilter.LorvinoListView);
                Assert.True(list.GetViewModel(local.Lid).IsSelected);
                Assert.Equal(1, world.Counts.SyncedLorvinoCount);
                Assert.Equal(0, world.Counts.LocalLorvinoCount);
            }
        }
    }
}
