/*
 * Runs CoreConflictResolver over a store in a temporary folder, an online-service folder and the
 * CoreDialogDisplayer, whose window manager answers the dialog with a preset choice. Each test
 * adds a presentation changed here after its last sync and resolves the conflict. It then reads
 * back three things: the command the factory was asked to create, the command handed to the sync
 * manager and, through a newly initialized store, what was saved. CreateResolver keeps the shown
 * dialog in shownDialog so the tests can inspect what it displayed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Desktop.Dialogs.Components;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.Lorvino;
using Lorvino.Desktop.ViewModels.Dialogs;
using OnlineService;
using Xunit;

namespace Lorvino.Desktop.Tests.Conflict
{
    /// <summary>
    /// The resolver with the program's dialog displayer, whose window the user answers with a choice, over the
    /// store in a temporary folder and the online service stand-in.
    /// </summary>
    public class ConflictResolverTests
    {
        /// <summary>
        /// The local change comes earlier than the online one; the first test depends on this when
        /// it expects IsLocalNewer to be false.
        /// </summary>
        private static readonly DateTime LocalChange = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime OnlineChange = new DateTime(2024, 3, 2, 10, 0, 0);

        private readonly IObjectFactory commandFactory = StoreFake.Of<IObjectFactory>();
        private readonly ISyncManager syncManager = StoreFake.Of<ISyncManager>();
        /// <summary>
        /// Set inside the ShowDialog answer in CreateResolver; it stays null until the resolver
        /// shows a dialog.
        /// </summary>
        private CoreConflictResolutionViewModel shownDialog;

        [Fact]
        public async Task KeepOnline_InTheMainWindow_ShowsTheOnlineDateAndQueuesTheDownload()
        {
            using (var world = new StoreWorld())
            {
                var lorvinoDescriptor = await AddPresentationAsync(world);
                // Only this test writes the service's presentation list, with version 5 and the
                // online change date, which the resolver is expected to carry into the saved
                // descriptor.
                OnlineServiceFolder.Write(ServiceRoot(world), LorvinoService.LorvinosFileName,
                    new List<RemoteLorvino> { new RemoteLorvino { Oid = lorvinoDescriptor.Oid, Version = 5, LastModifiedAt = OnlineChange } });

                await CreateResolver(world, CoreConflictResolutionStrategy.KeepOnlineVersion).ResolveConflictInMainWindowAsync(lorvinoDescriptor);

                Assert.False(this.shownDialog.IsLocalNewer);
                Assert.NotNull(this.shownDialog.OnlineModifiedAt);
                // Index 0 of a recorded call is its first argument; Assert.Same requires the very
                // descriptor object that was passed in.
                Assert.Same(lorvinoDescriptor, Behind(this.commandFactory).CallsOf("CreateDownloadCommand").Single()[0]);
                Assert.IsAssignableFrom<IDownloadCommand>(QueuedCommand());
                // A second store over the same folder reads from disk, so the checks see what was
                // saved rather than the in-memory descriptor.
                var store = world.CreateStore();
                await store.Initialize();
                var saved = store.GetByLidOrOid(lorvinoDescriptor.Lid, null);
                Assert.Equal(OnlineChange, saved.LastModifiedAt);
                Assert.Equal(5u, saved.OnlineVersion);
            }
        }

        [Fact]
        public async Task KeepThisComputers_InTheEditor_QueuesTheUploadOverTheOnlineVersion()
        {
            using (var world = new StoreWorld())
            {
                var lorvinoDescriptor = await AddPresentationAsync(world);

                var strategy = await CreateResolver(world, CoreConflictResolutionStrategy.KeepOfflineVersion).ResolveConflictInEditorAsync(lorvinoDescriptor);

                Assert.Equal(CoreConflictResolutionStrategy.KeepOfflineVersion, strategy);
                var upload = Behind(this.commandFactory).CallsOf("CreateUploadCommand").Single();
                Assert.Same(lorvinoDescriptor, upload[0]);
                // The second argument to CreateUploadCommand must be true for the upload to go
                // over the online version.
                Assert.Equal(true, upload[1]);
                Assert.IsAssignableFrom<IUploadCommand>(QueuedCommand());
                // Keeping this computer's version leaves the local change date as it was.
                Assert.Equal(LocalChange, lorvinoDescriptor.LastModifiedAt);
            }
        }

        [Fact]
        public async Task KeepBoth_CopiesThisComputersVersionIntoTheStoreAndDownloadsTheOnlineOne()
        {
            using (var world = new StoreWorld())
            {
                var lorvinoDescriptor = await AddPresentationAsync(world);

                await CreateResolver(world, CoreConflictResolutionStrategy.KeepBoth).ResolveConflictInEditorAsync(lorvinoDescriptor);

                var store = world.CreateStore();
                await store.Initialize();
                // The copy is the only descriptor whose Lid differs from the original; it carries
                // no Oid and is flagged for synchronization.
                var copy = store.LorvinoDescriptors.Single(descriptor => descriptor.Lid != lorvinoDescriptor.Lid);
                Assert.Equal("Copy of Budget", copy.Title);
                Assert.Null(copy.Oid);
                Assert.True(copy.ForceSynchronization);
                // world.Counts is handed to LorvinoCopier three times; after the copy its
                // NumberOfPrezis reads 1.
                Assert.Equal(1, world.Counts.NumberOfPrezis);
                Assert.Equal("<zuiprezi>local edits</zuiprezi>", await store.GetLorvinoXmlContent(copy.Lid));
                // The media file is copied into a folder named after the copy's own Lid.
                Assert.True(File.Exists(Path.Combine(world.LorvinosRoot, copy.Lid.Value, "media", "photo.png")));
                Assert.IsAssignableFrom<IDownloadCommand>(QueuedCommand());
                // The original keeps its Lid and now carries the online change date.
                Assert.Equal(OnlineChange, store.GetByLidOrOid(lorvinoDescriptor.Lid, null).LastModifiedAt);
            }
        }

        /// <summary>
        /// Both the resolver's service and the KeepOnline test use this same folder.
        /// </summary>
        private static string ServiceRoot(StoreWorld world)
        {
            return Path.Combine(world.Root, "online");
        }

        private static StoreFake Behind(object fake)
        {
            return StoreFake.Behind(fake);
        }

        /// <summary>
        /// A synced presentation changed here after its last sync, with its content and a media file.
        /// </summary>
        private static async Task<LorvinoDescriptor> AddPresentationAsync(StoreWorld world)
        {
            var lorvinoDescriptor = world.SyncedDescriptor("budget", "Budget");
            lorvinoDescriptor.LastModifiedAt = LocalChange;
            lorvinoDescriptor.LastModifiedAtOnline = OnlineChange;
            var store = world.CreateStore();
            await store.AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);
            await store.SaveLorvinoXmlAsync(lorvinoDescriptor.Lid, "<zuiprezi>local edits</zuiprezi>");
            // The media file goes under the folder named by the first argument given to
            // SyncedDescriptor; KeepBoth expects it to be copied.
            world.FileManager.WriteFile(Path.Combine(world.LorvinosRoot, "budget", "media", "photo.png"), new byte[] { 1, 2, 3 });
            return lorvinoDescriptor;
        }

        private ISyncCommand QueuedCommand()
        {
            // Exactly one priority command is expected, and Single throws if the resolver queued
            // none or several.
            return (ISyncCommand)Behind(this.syncManager).CallsOf("AddPriorityCommand").Single()[0];
        }

        private CoreConflictResolver CreateResolver(StoreWorld world, CoreConflictResolutionStrategy choice)
        {
            // ShowDialog records the view model and sets the preset strategy before returning
            // true, so the resolver reads the choice as if the user had picked it.
            var windowManager = StoreFake.Of<IWindowManager>(fake => fake.Answer("ShowDialog", arguments =>
            {
                this.shownDialog = (CoreConflictResolutionViewModel)arguments[0];
                this.shownDialog.DialogResult = choice;
                return (bool?)true;
            }));
            // The displayer reaches the window manager through the container, which hands it back
            // for Get.
            var dialogDisplayer = new CoreDialogDisplayer(world.I18n,
                                                          world.Localization,
                                                          new CustomIntervalFormatter(world.I18n, world.Localization),
                                                          StoreFake.Of<IDependencyContainer>(fake => fake.Returns("Get", windowManager)),
                                                          world.Logging,
                                                          StoreFake.Of<ILorvinoMigrationManager>(),
                                                          world.Paths,
                                                          new FluentMessageBoxFactory());
            // The copier and the resolver share this one store instance, so a copy made by
            // LorvinoCopier is in the store the resolver works on.
            var store = world.CreateStore();
            return new CoreConflictResolver(this.syncManager,
                                            this.commandFactory,
                                            world.Logging,
                                            OnlineServiceAt.Folder<LorvinoService>(ServiceRoot(world)),
                                            dialogDisplayer,
                                            new KeyGenerator(),
                                            new LorvinoCopier(store, world.Paths, world.FileManager, new SerializationHelper(), world.Logging, world.I18n, world.CreateList(), world.Counts, world.Counts, world.Counts, world.Preferences),
                                            new RemoteLorvinoProcessor(),
                                            store);
        }
    }
}
