/*
 * Checks which presentations a LorvinoListViewModel shows and in what order, using one sample of
 * five descriptors loaded through LoadLorvinoDescriptors. The list reads the world's shared filter
 * provider and search text provider, so each test changes the view by setting those and reads the
 * result through Titles without reloading.
 */
using System.Linq;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;
using Xunit;

namespace Lorvino.Desktop.Tests.Store
{
    public class LorvinoListTests
    {
        [Fact]
        public void AllNodeShowsLocalAndNonDeletedSyncedPresentationsNewestFirst()
        {
            using (var world = new StoreWorld())
            {
                var list = LoadSample(world);

                // Order is newest first by LastModifiedAt: Local new is 0 days old, Synced mine 1,
                // Shared with me 2 and Local old 5. The deleted synced item is left out even
                // though it was loaded.
                Assert.Equal(new[] { "Local new", "Synced mine", "Shared with me", "Local old" }, Titles(list));
            }
        }

        [Fact]
        public void LocalAndSyncedNodesShowTheirOwnPresentations()
        {
            using (var world = new StoreWorld())
            {
                var list = LoadSample(world);

                world.FilterProvider.ShowLocalPrezis();
                Assert.Equal(new[] { "Local new", "Local old" }, Titles(list));

                world.FilterProvider.ShowSyncedPrezis();
                Assert.Equal(new[] { "Synced mine", "Shared with me" }, Titles(list));
            }
        }

        [Fact]
        public void PredefinedAndFolderFiltersNarrowTheSyncedPresentations()
        {
            using (var world = new StoreWorld())
            {
                var folder = world.Folders.CreateFolder("Lectures");
                var list = LoadSample(world, folder.Fid);
                var filters = world.CreateFilterList();

                // Shared with me is the only sample item whose owner is not the signed-in user,
                // and Synced mine is the only synced item the user owns. As the expected arrays
                // show, local items appear in neither filter.
                world.FilterProvider.ShowFilter(filters.PredefinedFilters.Single(filter => filter.FilterType == LorvinoFilterType.SharedWithMe));
                Assert.Equal(new[] { "Shared with me" }, Titles(list));

                world.FilterProvider.ShowFilter(filters.PredefinedFilters.Single(filter => filter.FilterType == LorvinoFilterType.OwnedByMe));
                Assert.Equal(new[] { "Synced mine" }, Titles(list));

                // LoadSample filed only the shared item in this folder, so the folder filter
                // yields it alone.
                world.FilterProvider.ShowFilter(filters.OfType<LorvinoFilterViewModelFolder>().Single());
                Assert.Equal(new[] { "Shared with me" }, Titles(list));
            }
        }

        [Fact]
        public void SearchShowsThePresentationsWhoseTitleOrDescriptionHoldsEveryWord()
        {
            using (var world = new StoreWorld())
            {
                var list = LoadSample(world);

                // Matching ignores case. With two words each must occur, in any order, so "old
                // local" keeps only Local old. "budget" matches Synced mine through its
                // description, not its title.
                world.Search.SearchText = "LOCAL";
                Assert.Equal(new[] { "Local new", "Local old" }, Titles(list));

                world.Search.SearchText = "old local";
                Assert.Equal(new[] { "Local old" }, Titles(list));

                world.Search.SearchText = "budget";
                Assert.Equal(new[] { "Synced mine" }, Titles(list));

                // Clearing the search brings back the four visible items and empties the no-result
                // message.
                world.Search.SearchText = string.Empty;
                Assert.Equal(4, list.LorvinoThumbnailItems.Count);
                Assert.Equal(string.Empty, list.NoResultInAppMessageText);
            }
        }

        [Fact]
        public void SearchWithinANodeKeepsTheNodeAndSaysWhenNothingMatches()
        {
            using (var world = new StoreWorld())
            {
                var list = LoadSample(world);
                world.FilterProvider.ShowSyncedPrezis();

                // The synced node stays selected while searching. "local" matches only local
                // titles, so nothing is left and the message quotes the search text.
                world.Search.SearchText = "local";

                Assert.Empty(list.LorvinoThumbnailItems);
                Assert.Equal("No presentation matches \"local\".", list.NoResultInAppMessageText);
            }
        }

        [Fact]
        public void InsertedPresentationComesFirstAndRemovedOneGoes()
        {
            using (var world = new StoreWorld())
            {
                var list = LoadSample(world);
                // At thirty days old, date order would put this item last, so finding it first
                // shows that insertion does not re-sort.
                var inserted = world.Descriptor("new", "Brand new", 30);

                var card = list.InsertLorvinoDescriptorToBeginning(inserted);
                Assert.Same(card, list.LorvinoThumbnailItems.First());

                list.RemoveLorvinoDescriptor(inserted);
                Assert.DoesNotContain("Brand new", Titles(list));
            }
        }

        /// <summary>
        /// Two local, two synced (one shared with the user, filed in the folder) and a deleted
        /// synced one.
        /// </summary>
        private static LorvinoListViewModel LoadSample(StoreWorld world, string fid = null)
        {
            // Dates are shifted from today's by whole days, so the sort order is the same whenever
            // the test runs. The deleted item needs only IsDeleted set.
            var syncedMine = world.SyncedDescriptor("s1", "Synced mine");
            syncedMine.Description = "Budget 2024";
            syncedMine.LastModifiedAt = syncedMine.LastModifiedAt.AddDays(-1);
            var shared = world.SyncedDescriptor("s2", "Shared with me", UserId.Create("someone-else"));
            shared.LastModifiedAt = shared.LastModifiedAt.AddDays(-2);
            shared.Fid = fid;
            var deleted = world.SyncedDescriptor("s3", "Deleted online");
            deleted.IsDeleted = true;

            var list = world.CreateList();
            list.LoadLorvinoDescriptors(new[]
            {
                world.Descriptor("l1", "Local old", 5),
                syncedMine,
                world.Descriptor("l2", "Local new", 0),
                shared,
                deleted
            });
            return list;
        }

        private static string[] Titles(LorvinoListViewModel list)
        {
            return list.LorvinoThumbnailItems.Select(card => card.LorvinoDescriptor.Title).ToArray();
        }
    }
}
