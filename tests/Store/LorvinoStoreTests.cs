/*
 * Exercises CoreLorvinoStore against a real temporary folder: saving descriptors and content,
 * generating lids, removing presentations, and repairing folders that Initialize finds on disk.
 * Most tests write through one store and read through a new one after Initialize, so only state
 * written to disk under LorvinosRoot lets them pass.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lorvino.Desktop.Tests.Store
{
    public class LorvinoStoreTests
    {
        [Fact]
        public async Task SavedDescriptorIsFoundByLidAndOidAfterTheStoreLoadsFromDisk()
        {
            using (var world = new StoreWorld())
            {
                var lorvinoDescriptor = world.SyncedDescriptor("abc", "Quarterly results");
                await world.CreateStore().AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);

                var store = world.CreateStore();
                await store.Initialize();

                // Either key alone finds the presentation: the lid abc, or the Oid oid-abc that
                // SyncedDescriptor derives from it. When neither the lid nor the Oid is known, the
                // result is null.
                Assert.Equal("Quarterly results", store.GetByLidOrOid(Lid.Create("abc"), null).Title);
                Assert.Equal("abc", store.GetByLidOrOid(null, Oid.Create("oid-abc")).Lid.Value);
                Assert.Null(store.GetByLidOrOid(Lid.Create("other"), Oid.Create("oid-other")));
                // Each presentation gets a folder named after its lid, and that folder holds
                // descriptor.json.
                Assert.True(File.Exists(Path.Combine(world.LorvinosRoot, "abc", "descriptor.json")));
            }
        }

        [Fact]
        public async Task ContentXmlIsSavedAndReadBack()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                await store.AddAndSaveLorvinoDescriptorAsync(world.Descriptor("abc", "Talk"));

                Assert.True(await store.SaveLorvinoXmlAsync(Lid.Create("abc"), "<zuiprezi><hash>1</hash></zuiprezi>"));

                Assert.Equal("<zuiprezi><hash>1</hash></zuiprezi>", await store.GetLorvinoXmlContent(Lid.Create("abc")));
                // The content file is named after the lid, here abc.xml, inside that
                // presentation's folder.
                Assert.True(File.Exists(Path.Combine(world.LorvinosRoot, "abc", "abc.xml")));
            }
        }

        [Fact]
        public async Task NewLidIsNotTheLidOfAnyPresentationOrFolder()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                await store.AddAndSaveLorvinoDescriptorAsync(world.Descriptor("abc", "Talk"));

                // Fifty lids from one store must be pairwise distinct, match no folder on disk and
                // differ from the saved abc.
                var lids = Enumerable.Range(0, 50).Select(i => store.GenerateNewUniqueLid()).ToList();

                Assert.All(lids, lid => Assert.False(Directory.Exists(Path.Combine(world.LorvinosRoot, lid.Value))));
                Assert.DoesNotContain(Lid.Create("abc"), lids);
                Assert.Equal(lids.Count, lids.Distinct().Count());
            }
        }

        [Fact]
        public async Task RemovedPresentationLeavesTheStoreAndTheDisk()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                var lid = Lid.Create("abc");
                await store.AddAndSaveLorvinoDescriptorAsync(world.Descriptor("abc", "Talk"));
                await store.SaveLorvinoXmlAsync(lid, "<zuiprezi><hash /></zuiprezi>");
                // A thumbnail is cached first, so the removal can be seen to clear the thumbnail
                // cache as well as the folder and the in-memory list.
                await world.Thumbnails.SavePreviewThumbnailAsync(lid, new byte[] { 1, 2, 3 });

                Assert.True(await store.RemoveLorvinoAsync(lid));

                Assert.Null(store.GetByLidOrOid(lid, null));
                Assert.False(Directory.Exists(Path.Combine(world.LorvinosRoot, "abc")));
                Assert.Null(world.Thumbnails.GetLatestCachedPreviewThumbnail(lid));
                // Reloading after removal proves that nothing was left on disk for Initialize to
                // find.
                await store.Initialize();
                Assert.Empty(store.LorvinoDescriptors);
            }
        }

        [Fact]
        public async Task FolderWithContentButNoDescriptorIsRecoveredUnderItsFolderName()
        {
            using (var world = new StoreWorld())
            {
                Directory.CreateDirectory(Path.Combine(world.LorvinosRoot, "lost"));
                File.WriteAllText(Path.Combine(world.LorvinosRoot, "lost", "lost.xml"), "<zuiprezi><hash>7</hash></zuiprezi>");
                Directory.CreateDirectory(Path.Combine(world.LorvinosRoot, "broken"));
                // The broken folder holds XML cut off after its opening tag. Only the lost folder,
                // whose content parses, is expected to be recovered, titled from its folder name
                // and owned by the signed-in user.
                File.WriteAllText(Path.Combine(world.LorvinosRoot, "broken", "broken.xml"), "<zuiprezi>");

                var store = world.CreateStore();
                await store.Initialize();

                var recovered = Assert.Single(store.LorvinoDescriptors);
                Assert.Equal("lost", recovered.Lid.Value);
                Assert.Equal("Recovered lorvino - lost", recovered.Title);
                Assert.Equal(world.User.UserId, recovered.OwnerId);
            }
        }

        [Fact]
        public async Task DescriptorCopiedWithAnotherFolderTakesTheFolderLidAndKeepsTheFixOnDisk()
        {
            using (var world = new StoreWorld())
            {
                var original = world.SyncedDescriptor("orig", "Talk");
                await world.CreateStore().AddAndSaveLorvinoDescriptorAsync(original);
                Directory.CreateDirectory(Path.Combine(world.LorvinosRoot, "copy"));
                // The copied descriptor keeps the original's stored lid, title and Oid, but sits
                // in a folder named copy.
                File.Copy(Path.Combine(world.LorvinosRoot, "orig", "descriptor.json"), Path.Combine(world.LorvinosRoot, "copy", "descriptor.json"));

                var store = world.CreateStore();
                await store.Initialize();

                var copy = store.GetByLidOrOid(Lid.Create("copy"), null);
                Assert.Equal("Copy of Talk", copy.Title);
                // The copy takes the folder's lid, is titled Copy of Talk and loses its Oid, so
                // the Oid lookup below still returns the original.
                Assert.Null(copy.Oid);
                Assert.Equal("orig", store.GetByLidOrOid(null, Oid.Create("oid-orig")).Lid.Value);
                // Reading the file straight from disk shows that Initialize rewrote the copied
                // descriptor.json with the corrected lid and title.
                var storedCopy = JObject.Parse(File.ReadAllText(Path.Combine(world.LorvinosRoot, "copy", "descriptor.json")));
                Assert.Equal("copy", (string)storedCopy["Lid"]);
                Assert.Equal("Copy of Talk", (string)storedCopy["Title"]);
            }
        }
    }
}
