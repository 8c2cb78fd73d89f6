/*
 * Drives CoreLorvinoCreator.CreateNewLorvinoAsync against a real store, list, filter provider and
 * count displayer from StoreWorld, with an opener that only records which card it is asked to
 * open. Persistence is checked by building a second store over the same folder and calling
 * Initialize, so only what reached disk is seen. The other tests cover how the current filter and
 * folder shape the new presentation and when it is counted.
 */
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Utils.Lorvino;
using Xunit;

namespace Lorvino.Desktop.Tests.Store
{
    public class LorvinoCreatorTests
    {
        [Fact]
        public async Task NewPresentationLandsInTheStoreWithTheDefaultXmlAndIsFoundAgainAfterLoading()
        {
            using (var world = new StoreWorld())
            {
                var opener = StoreFake.Of<ILorvinoOpener>();
                var list = world.CreateList();
                var creator = CreateCreator(world, world.CreateStore(), list, opener);

                await creator.CreateNewLorvinoAsync();

                // The opener receives the new card as the first argument of its single
                // OpenLorvinoCard call. The same card object must head the list, so the list and
                // the opener share one card.
                var openedCard = (ILorvinoCardViewModel)StoreFake.Behind(opener).CallsOf("OpenLorvinoCard").Single()[0];
                var lid = openedCard.LorvinoDescriptor.Lid;
                Assert.Same(openedCard, list.LorvinoThumbnailItems.First());

                var reloadedStore = world.CreateStore();
                await reloadedStore.Initialize();
                var reloaded = reloadedStore.GetByLidOrOid(lid, null);
                Assert.NotNull(reloaded);
                Assert.Equal("Untitled Lorvino", reloaded.Title);
                Assert.Equal(world.User.UserId, reloaded.OwnerId);
                Assert.True(reloaded.IsLocal());
                // The stored content must match the embedded default XML resource character for
                // character.
                Assert.Equal(new EmbeddedResourceManager().ReadResourceFile("Assets.Editor.flash.defaultLorvino.xml"), await reloadedStore.GetLorvinoXmlContent(lid));
                Assert.Contains("<zuiprezi>", await reloadedStore.GetLorvinoXmlContent(lid));
            }
        }

        [Fact]
        public async Task NewPresentationMadeWhileLocalOnesAreShownIsSyncedAndTheListSwitchesToSynced()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                var list = world.CreateList();
                // The local view is shown, yet creation is expected to give a presentation that is
                // not local and to move the filter to the synced view, so the new item stays
                // visible.
                world.FilterProvider.ShowLocalPrezis();

                await CreateCreator(world, store, list, StoreFake.Of<ILorvinoOpener>()).CreateNewLorvinoAsync();

                var created = Assert.Single(store.LorvinoDescriptors);
                Assert.False(created.IsLocal());
                Assert.Equal(LorvinoListView.SyncedPrezis, world.FilterProvider.CurrentFilter.LorvinoListView);
                Assert.Same(created, Assert.Single(list.LorvinoThumbnailItems).LorvinoDescriptor);
            }
        }

        [Fact]
        public async Task NewPresentationMadeInAFolderIsFiledThere()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                var folder = world.Folders.CreateFolder("Lectures");
                // Selecting the only folder filter in a fresh filter list is what makes the
                // creator file the new presentation under that folder's Fid.
                world.FilterProvider.ShowFilter(world.CreateFilterList().OfType<LorvinoFilterViewModelFolder>().Single());

                await CreateCreator(world, store, world.CreateList(), StoreFake.Of<ILorvinoOpener>()).CreateNewLorvinoAsync();

                var reloadedStore = world.CreateStore();
                await reloadedStore.Initialize();
                Assert.Equal(folder.Fid, Assert.Single(reloadedStore.LorvinoDescriptors).Fid);
            }
        }

        [Fact]
        public async Task NewPresentationIsCountedOnceAtItsFirstSaveOnly()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                await CreateCreator(world, store, world.CreateList(), StoreFake.Of<ILorvinoOpener>()).CreateNewLorvinoAsync();
                var created = store.LorvinoDescriptors.Single();
                Assert.Equal(0, world.Counts.NumberOfPrezis);
                Assert.True(created.IsTemplateChooserVisible);

                // One Dirty and two Saved signals: only the first save counts. The totals end at
                // one presentation, one local and none synced, and the template chooser closes.
                created.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Dirty);
                created.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Saved);
                created.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Saved);

                Assert.Equal(1, world.Counts.NumberOfPrezis);
                Assert.Equal(1, world.Counts.LocalLorvinoCount);
                Assert.Equal(0, world.Counts.SyncedLorvinoCount);
                Assert.False(created.IsTemplateChooserVisible);
            }
        }

        private static CoreLorvinoCreator CreateCreator(StoreWorld world, ILorvinoStore store, LorvinoListViewModel list, ILorvinoOpener opener)
        {
            // The same LorvinoCountDisplayer goes into three constructor parameters, so one object
            // receives every count update that the assertions read back.
            return new CoreLorvinoCreator(store, world.FilterProvider, opener, list, world.Counts, world.Counts, world.Counts, new SchedulerHelper(), world.Logging);
        }
    }
}
