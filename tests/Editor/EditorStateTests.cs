/*
 * Drives CoreEditorStateMachine through OpenLorvinoAsync for three kinds of presentation and
 * checks the sequence of display states it sets on the editor view model. OpenAsync builds the
 * machine with CoreInitialEditorStateLookup over a preset connection answer and a preset due sync
 * action. It hands the machine an editor whose descriptor and loading state are preset, then reads
 * back every EditorDisplayState that was set, in order. The shared fields supply a download
 * command, a sync manager and a conflict resolver, so tests can check which of them were used.
 * xUnit builds a new instance per test, so each test gets its own StoreWorld, which is disposed
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.Lorvino;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xunit;

namespace Lorvino.Desktop.Tests.Editor
{
    public class EditorStateTests : IDisposable
    {
        private readonly StoreWorld world = new StoreWorld();
        private readonly IDownloadCommand downloadCommand = StoreFake.Of<IDownloadCommand>();
        private readonly ISyncManager syncManager = StoreFake.Of<ISyncManager>();
        /// <summary>
        /// The resolver answers KeepOfflineVersion, so the conflict test goes on to loading and
        /// opening.
        /// </summary>
        private readonly ICoreConflictResolver conflictResolver = StoreFake.Of<ICoreConflictResolver>(fake => fake
            .Returns("ResolveConflictInEditorAsync", Task.FromResult(CoreConflictResolutionStrategy.KeepOfflineVersion)));

        [Fact]
        public async Task OnlineOnlyPresentation_IsDownloadedBeforeItOpens()
        {
            LorvinoDescriptor lorvinoDescriptor = world.SyncedDescriptor("lid-online", "Online");
            lorvinoDescriptor.IsDownloaded = false;
            lorvinoDescriptor.IsOnlineOnly = true;

            // Online with a due Download action takes the machine down the download path instead
            // of opening.
            var states = await OpenAsync(lorvinoDescriptor, isOnline: true, dueSyncAction: SyncAction.Download);

            Assert.Equal(new[] { EditorDisplayState.DetermineInitialState, EditorDisplayState.StartDownloadingLorvino, EditorDisplayState.Downloading }, states);
            // The command handed to the sync manager must be the same object the factory returns.
            Assert.Same(downloadCommand, StoreFake.Behind(syncManager).CallsOf("AddPriorityCommand").Single()[0]);
        }

        [Fact]
        public async Task OfflineOnlyPresentation_OpensItsLocalCopy()
        {
            // With no connection and no due action, the machine opens the local copy and never
            // calls the sync manager.
            var states = await OpenAsync(world.Descriptor("lid-local", "Local"), isOnline: false, dueSyncAction: SyncAction.None);

            Assert.Equal(new[] { EditorDisplayState.DetermineInitialState, EditorDisplayState.Loading, EditorDisplayState.Opened }, states);
            Assert.Empty(StoreFake.Behind(syncManager).Calls);
        }

        [Fact]
        public async Task PresentationChangedHereAndOnline_GoesToConflictResolutionAndOpensTheKeptVersion()
        {
            LorvinoDescriptor lorvinoDescriptor = world.SyncedDescriptor("lid-conflict", "Both changed");
            // A local hash and online version 4 mark changes on both sides; with a connection and
            // UploadWithMetadataOnly due, the machine reaches UploadConflict.
            lorvinoDescriptor.Hash = "local-edit";
            lorvinoDescriptor.OnlineVersion = 4;

            var states = await OpenAsync(lorvinoDescriptor, isOnline: true, dueSyncAction: SyncAction.UploadWithMetadataOnly);

            Assert.Equal(new[] { EditorDisplayState.DetermineInitialState, EditorDisplayState.UploadConflict, EditorDisplayState.ResolveConflict, EditorDisplayState.Loading, EditorDisplayState.Opened }, states);
            Assert.Same(lorvinoDescriptor, StoreFake.Behind(conflictResolver).CallsOf("ResolveConflictInEditorAsync").Single()[0]);
        }

        /// <summary>
        /// Opens the presentation in an editor and gives the states the editor went through.
        /// </summary>
        private async Task<EditorDisplayState[]> OpenAsync(LorvinoDescriptor lorvinoDescriptor, bool isOnline, SyncAction dueSyncAction)
        {
            var connection = StoreFake.Of<IConnectionHealthChecker>(fake => fake.Returns("get_IsOnline", isOnline));
            var syncCommandManager = StoreFake.Of<ISyncCommandManager>(fake => fake.Returns("DetermineSyncActionAsync", Task.FromResult(dueSyncAction)));
            // The same connection object goes to the lookup and to the machine, so both see the
            // same IsOnline answer.
            var stateMachine = new CoreEditorStateMachine(
                new CoreInitialEditorStateLookup(connection, syncCommandManager), conflictResolver, syncManager,
                StoreFake.Of<IObjectFactory>(fake => fake.Returns("CreateDownloadCommand", downloadCommand)), StoreFake.Of<ILorvinoXmlService>(),
                StoreFake.Of<IViewManager>(), StoreFake.Of<IStructuredLogging>(), connection, StoreFake.Of<ILorvinoService>(), StoreFake.Of<IDialogDisplayer>(),
                StoreFake.Of<IRemoteLorvinoProcessor>(), StoreFake.Of<ILorvinoStore>(), new I18n());
            var editor = StoreFake.Of<ICoreEditorViewModel>(fake => fake
                .Returns("get_LorvinoDescriptor", lorvinoDescriptor)
                .Returns("get_LorvinoLoadingDisplayState", EditorDisplayState.Loading));

            await stateMachine.OpenLorvinoAsync(editor);

            // Each recorded setter call holds the new state as its only argument, and their order
            // is the order of the transitions.
            return StoreFake.Behind(editor).CallsOf("set_EditorDisplayState").Select(arguments => (EditorDisplayState)arguments[0]).ToArray();
        }

        public void Dispose()
        {
            world.Dispose();
        }
    }
}
