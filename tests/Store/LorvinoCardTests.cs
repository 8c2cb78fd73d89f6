/*
 * Checks how a card view model built by StoreWorld.CreateCard follows its descriptor: the sync
 * state and older-version flag, the context menu's visibility, the folder name and age text, and
 * the menu items built from services that Caliburn.Micro's IoC resolves. Each test keeps one card
 * through several changes, so every assertion checks that the card reads the current values and
 * not those it was built with.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using Xunit;

namespace Lorvino.Desktop.Tests.Store
{
    public class LorvinoCardTests
    {
        [Fact]
        public void DownloadedCardBehindTheOnlineVersionIsAnOlderVersionUntilItSyncs()
        {
            using (var world = new StoreWorld())
            {
                var lorvinoDescriptor = world.SyncedDescriptor("s1", "Talk");
                var card = world.CreateCard(lorvinoDescriptor);
                Assert.False(card.IsOlderVersionDownloaded);
                Assert.Equal(LorvinoSyncState.UpToDate, card.SyncState);

                // SyncedDescriptor sets SyncedVersion and OnlineVersion to 3. Raising the online
                // version to 4 puts the local copy one version behind, and the card must report
                // that without being rebuilt.
                lorvinoDescriptor.OnlineVersion = 4;
                Assert.True(card.IsOlderVersionDownloaded);
                Assert.Equal(LorvinoSyncState.OlderVersionDownloaded, card.SyncState);

                card.IsSyncing = true;
                Assert.False(card.IsOlderVersionDownloaded);
                Assert.Equal(LorvinoSyncState.Syncing, card.SyncState);

                card.IsSyncing = false;
                // With syncing ended, the gap of 4 over 3 remains, so this step shows that a
                // presentation that is not downloaded is not flagged as an older version.
                lorvinoDescriptor.IsDownloaded = false;
                Assert.False(card.IsOlderVersionDownloaded);
            }
        }

        [Fact]
        public void SyncStateFollowsTheDescriptor()
        {
            using (var world = new StoreWorld())
            {
                var lorvinoDescriptor = world.Descriptor("l1", "Talk");
                var card = world.CreateCard(lorvinoDescriptor);
                var changes = new List<string>();
                card.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
                Assert.Equal(LorvinoSyncState.Local, card.SyncState);

                lorvinoDescriptor.ForceSynchronization = true;
                Assert.Equal(LorvinoSyncState.WaitingForUpload, card.SyncState);

                lorvinoDescriptor.Oid = Oid.Create("oid-l1");
                lorvinoDescriptor.Hash = "h2";
                // Once the descriptor has an Oid, a Hash of h2 against an UploadedHash of h1 means
                // content is still unsent, so it keeps waiting. Setting the two hashes equal on
                // the next step is what makes it UpToDate.
                lorvinoDescriptor.UploadedHash = "h1";
                Assert.Equal(LorvinoSyncState.WaitingForUpload, card.SyncState);

                lorvinoDescriptor.UploadedHash = "h2";
                Assert.Equal(LorvinoSyncState.UpToDate, card.SyncState);
                Assert.Contains("SyncState", changes);
            }
        }

        [Fact]
        public void ContextMenuStaysVisibleWhileAnyMenuIsOpenAndAStrayCloseDoesNotHideTheNext()
        {
            using (var world = new StoreWorld())
            {
                var card = world.CreateCard(world.Descriptor("l1", "Talk"));

                // A close with no menu open comes first. The next single open still shows the
                // menu, which fits a count of open menus that does not drop below zero.
                card.SetContextMenuVisible(false);
                card.SetContextMenuVisible(true);
                Assert.True(card.IsContextMenuVisible);
                Assert.True(card.IsThumbnailBlurred);

                // Two opens and one close leave one menu open, so the card stays visible. The
                // extra close below brings the count to zero and hides it.
                card.SetContextMenuVisible(true);
                card.SetContextMenuVisible(false);
                Assert.True(card.IsContextMenuVisible);

                card.SetContextMenuVisible(false);
                Assert.False(card.IsContextMenuVisible);
            }
        }

        [Fact]
        public void CardShowsItsFolderAndHowLongAgoItChanged()
        {
            using (var world = new StoreWorld())
            {
                var folder = world.Folders.CreateFolder("Lectures");
                var lorvinoDescriptor = world.Descriptor("l1", "Talk", 3);
                lorvinoDescriptor.Fid = folder.Fid;

                var card = world.CreateCard(lorvinoDescriptor);

                Assert.Equal("Lectures", card.FolderName);
                Assert.Equal("3 days ago", card.LastModifiedText);
                Assert.False(card.IsJustCommentable);
            }
        }

        [Fact]
        public void CardMenuOffersTheAvailableFunctionalitiesAndItsExportItemExportsThePresentation()
        {
            var exporter = StoreFake.Of<ILorvinoFileExporter>(fake => fake.Returns("get_TargetName", ".pez"));
            var services = new object[] { StoreFake.Of<ILorvinoShareFunctionality>(), StoreFake.Of<ILorvinoRelocator>(fake => fake.Returns("get_IsAvailable", true)) };
            // IoC's two delegates are static and shared by every test, so they are saved here and
            // restored in the finally block even when an assertion fails.
            var getInstance = IoC.GetInstance;
            var getAllInstances = IoC.GetAllInstances;
            // Each requested type resolves to the first listed service that implements it, and
            // First throws when none does. A request for all instances returns only the exporter,
            // whatever type is asked for.
            IoC.GetInstance = (type, key) => services.First(type.IsInstanceOfType);
            IoC.GetAllInstances = type => new object[] { exporter };
            try
            {
                using (var world = new StoreWorld())
                {
                    var lorvinoDescriptor = world.Descriptor("l1", "Talk");
                    var card = world.CreateCard(lorvinoDescriptor);
                    card.SetContextMenuVisible(true);
                    // The export header takes the exporter's TargetName of .pez. The move item is
                    // expected because the relocator answers IsAvailable with true.
                    Assert.Equal(new[] { "Export to .pez", "Move to your account" }, card.ContextMenuItems.Select(item => item.Header));

                    card.ContextMenuItems[0].Execute(null);
                    // The exporter must have received exactly one ExportLorvinoFileAsync call,
                    // with this card's descriptor as its first argument.
                    Assert.Same(lorvinoDescriptor, StoreFake.Behind(exporter).CallsOf("ExportLorvinoFileAsync").Single()[0]);
                }
            }
            finally
            {
                IoC.GetInstance = getInstance;
                IoC.GetAllInstances = getAllInstances;
            }
        }
    }
}
