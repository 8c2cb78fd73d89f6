/*
 * Checks two sync behaviours, with every collaborator replaced by a StoreFake that answers only
 * the members the test needs. In the first, CoreSyncManager takes one queued command whose upload
 * fails its hash check, and it must pass that command's presentation to the conflict resolver.
 * Because processing runs in the background, the test polls the resolver's recorded calls. In the
 * second, SyncStatusViewModel must report sync in progress from the moment a command starts until
 * that command's progress stream completes. Rx subjects push those events by hand.
 */
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Interfaces;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.Sync;
using Xunit;

namespace Lorvino.Desktop.Tests.Sync
{
    public class SyncManagerTests
    {
        [Fact]
        public async Task AnUploadRefusedForAnOnlineChangeGoesToConflictResolution()
        {
            var presentation = new LorvinoDescriptor { Title = "Budget" };
            // HashCheckFailed is the result an upload returns when the online copy changed
            // underneath it. In SyncTests, the real upload command returns it once both copies
            // have changed.
            var command = StoreFake.Of<ISyncCommand>(fake => fake.Returns("get_LorvinoDescriptor", presentation)
                                                                .Returns("ExecuteAsync", Task.FromResult(SyncResult.HashCheckFailed)));
            var queue = new[] { command };
            int taken = 0;
            // TakeNext hands out the single command once and then returns null. The manager's
            // queue is empty after one command.
            var commands = StoreFake.Of<ISyncCommandList>(fake => fake.Answer("TakeNext", arguments => taken < queue.Length ? queue[taken++] : null));
            var resolver = StoreFake.Of<IConflictResolver>();
            var manager = new CoreSyncManager(commands, StoreFake.Of<IStructuredLogging>(), StoreFake.Of<ISyncCommandManager>(),
                StoreFake.Of<ILorvinoDescriptorSyncManager>(), StoreFake.Of<IPreferencesDataStorage>(),
                StoreFake.Of<IConnectionHealthChecker>(fake => fake.Returns("get_IsOnline", true)), StoreFake.Of<ILorvinoDescriptorFilter>(),
                StoreFake.Of<IApplicationSettingsManager>(fake => fake.Returns("get_ApplicationGeneralSettings", new ApplicationGeneralSettings())),
                StoreFake.Of<IDependencyContainer>(fake => fake.Returns("Get", resolver)), StoreFake.Of<IFolderStore>(),
                StoreFake.Of<IUnneededRemoteLorvinoRemover>(), StoreFake.Of<ISchedulerHelper>(), StoreFake.Of<ILocalCancellationCoordinatorFactory>(),
                StoreFake.Of<IProductCapabilities>(), StoreFake.Of<IPresentationStatusChecker>());

            // Restarting returns before the command has run, which is why the assertion waits in
            // the loop below.
            await manager.RestartProcessingAsync();

            // Up to 100 checks at 50 ms each, about five seconds. The loop stops as soon as the
            // resolver records a call.
            for (int i = 0; i < 100 && !StoreFake.Behind(resolver).CallsOf("ResolveConflictInMainWindowAsync").Any(); i++)
            {
                await Task.Delay(50);
            }

            // Single also proves the resolver was asked exactly once. Its first argument must be
            // the very descriptor the command carried.
            Assert.Same(presentation, StoreFake.Behind(resolver).CallsOf("ResolveConflictInMainWindowAsync").Single()[0]);
        }

        [Fact]
        public void SyncIsInProgressFromACommandsStartUntilItsEnd()
        {
            var commandStarted = new Subject<ISyncCommand>();
            var progress = new Subject<double>();
            // The view model subscribes to CommandStarted when it is built, so events pushed
            // afterwards reach it.
            var status = new SyncStatusViewModel(StoreFake.Of<ISyncManager>(fake => fake.Returns("get_CommandStarted", commandStarted)));

            // Starting a command whose progress stream is still open marks sync as in progress.
            commandStarted.OnNext(StoreFake.Of<ISyncCommand>(fake => fake.Returns("get_Progress", progress)));
            Assert.True(status.IsLorvinoSyncInProgress);

            // Completing the progress stream, without pushing any value, is what ends the
            // in-progress state.
            progress.OnCompleted();
            Assert.False(status.IsLorvinoSyncInProgress);
        }
    }
}
