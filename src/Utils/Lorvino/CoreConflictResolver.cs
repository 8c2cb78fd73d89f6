/*
 * Resolves a sync conflict for one lorvino. It logs that the conflict dialog is shown, asks the
 * user for a strategy through the dialog displayer, then queues priority sync commands that match
 * the choice and saves the descriptor. The main-window and editor entry points both go through
 * ResolveConflictAsync, and only the main-window path refreshes the descriptor from the remote
 * lorvino before the dialog opens. Keep-both makes a synced copy and then downloads the online
 * version. Keep-offline queues an upload, and cancel does nothing further.
 */
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.Lorvino;
using Lorvino.Desktop.Models;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Desktop.Interfaces;
using System;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Utils.Lorvino
{
    /// <summary>
    /// Exported to MEF under the contract name "IConflictResolver" rather than under the class
    /// type.
    /// </summary>
    [Export(nameof(IConflictResolver))]
    public class CoreConflictResolver : ICoreConflictResolver, IConflictResolver
    {
        private readonly ISyncManager syncManager;
        private readonly IObjectFactory syncCommandFactory;
        private readonly IStructuredLogging structuredLogging;
        private readonly ILorvinoService lorvinoService;
        private readonly ICoreDialogDisplayer dialogDisplayer;

        private readonly IKeyGenerator keyGenerator;
        private readonly ILorvinoCopier lorvinoCopier;
        private readonly IRemoteLorvinoProcessor remoteLorvinoProcessor;
        private readonly ICoreLorvinoStore coreLorvinoStore;

        public CoreConflictResolver(ISyncManager syncManager,
            IObjectFactory syncCommandFactory,
            IStructuredLogging structuredLogging,
            ILorvinoService lorvinoService,
            ICoreDialogDisplayer dialogDisplayer,
            IKeyGenerator keyGenerator,
            ILorvinoCopier lorvinoCopier,
            IRemoteLorvinoProcessor remoteLorvinoProcessor,
            ICoreLorvinoStore coreLorvinoStore)
        {
            this.syncManager = syncManager;
            this.syncCommandFactory = syncCommandFactory;
            this.structuredLogging = structuredLogging;
            this.lorvinoService = lorvinoService;
            this.dialogDisplayer = dialogDisplayer;
            this.keyGenerator = keyGenerator;
            this.lorvinoCopier = lorvinoCopier;
            this.remoteLorvinoProcessor = remoteLorvinoProcessor;
            this.coreLorvinoStore = coreLorvinoStore;
        }

        /// <summary>
        /// The main-window caller gets no result, because the selected strategy is discarded.
        /// </summary>
        public async Task ResolveConflictInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor) =>
                await ResolveConflictAsync(lorvinoDescriptor, inEditorWindow: false);

        public async Task<CoreConflictResolutionStrategy> ResolveConflictInEditorAsync(LorvinoDescriptor lorvinoDescriptor) =>
                await ResolveConflictAsync(lorvinoDescriptor, inEditorWindow: true);

        /// <summary>
        /// Returns the strategy the user picked, so an editor can react to it, for example by
        /// closing on KeepOnlineVersion.
        /// </summary>
        public async Task<CoreConflictResolutionStrategy> ResolveConflictAsync(LorvinoDescriptor lorvinoDescriptor, bool inEditorWindow)
        {
            // One key per resolution, passed to every log entry, so the dialog entry and the later
            // action entry can be matched.
            var processId = keyGenerator.GenerateRandomKey(8);

            LogConflictAction(lorvinoDescriptor, processId, ActionLogFieldValues.ShowConflictDialog, ObjectLogFieldValues.Dialog);

            // The editor path shows the descriptor as it already is. In the main window, a null
            // remote result also leaves the descriptor unchanged.
            if (!inEditorWindow)
            {
                var remoteLorvino = await lorvinoService.GetRemoteLorvinoAsync(lorvinoDescriptor.Oid);
                if (remoteLorvino != null)
                {
                    remoteLorvinoProcessor.UpdateLorvinoDescriptor(remoteLorvino, lorvinoDescriptor);
                }
            }

            var result = await dialogDisplayer.ShowLorvinoSynchronizationConflictAsync(lorvinoDescriptor, inEditorWindow);

            // The sync commands are queued before this method returns, so callers see the strategy
            // only after the work has been scheduled.
            await ResolveConflict(result.SelectedStrategy, lorvinoDescriptor, processId);

            return result.SelectedStrategy;
        }

        public virtual async Task ResolveConflict(CoreConflictResolutionStrategy resolutionStrategy, LorvinoDescriptor lorvinoDescriptor, string processId)
        {
            switch (resolutionStrategy)
            {
                // Returns before the save at the end, so a cancelled conflict persists nothing,
                // including any remote refresh applied to the descriptor.
                case CoreConflictResolutionStrategy.Cancel:
                    return;

                case CoreConflictResolutionStrategy.KeepBoth:
                    LogConflictAction(lorvinoDescriptor, processId, ActionLogFieldValues.ConflictKeepBoth, ObjectLogFieldValues.Conflict);
                    // The returned copy is not used here. When the copy fails and null comes back,
                    // no download is queued, but the descriptor is still saved below.
                    await KeepBothAndReturnWithCopy(lorvinoDescriptor);
                    break;

                case CoreConflictResolutionStrategy.KeepOnlineVersion:
                    LogConflictAction(lorvinoDescriptor, processId, ActionLogFieldValues.ConflictKeepOnlineLorvino, ObjectLogFieldValues.Conflict);
                    KeepOnlineVersion(lorvinoDescriptor);
                    break;

                case CoreConflictResolutionStrategy.KeepOfflineVersion:
                    LogConflictAction(lorvinoDescriptor, processId, ActionLogFieldValues.ConflictKeepOfflineLorvino, ObjectLogFieldValues.Conflict);
                    KeepDesktopVersion(lorvinoDescriptor);
                    break;

                default:
                    // An unhandled enum value throws before anything is logged, queued or saved.
                    throw new ArgumentException($"{resolutionStrategy} resolution format is not handled!");
            }

            // Runs only after the selected command has been added to the sync manager.
            await coreLorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
        }

        public virtual async Task<LorvinoDescriptor> KeepBothAndReturnWithCopy(LorvinoDescriptor lorvinoDescriptor)
        {
            var syncedCopy = await lorvinoCopier.MakeASyncedCopyAsync(lorvinoDescriptor);

            // When no copy could be made, the original is left untouched and no online version is
            // fetched.
            if (syncedCopy == null)
            {
                return null;
            }

            lorvinoDescriptor.UpdateLastModifiedAtFromOnlineIfExist();

            // The original descriptor takes the online content while the synced copy holds the
            // other version.
            KeepOnlineVersion(lorvinoDescriptor);

            return syncedCopy;
        }

        public virtual void KeepDesktopVersion(LorvinoDescriptor lorvinoDescriptor)
        {
            // The upload is created with keepBothVersions set, so this path also passes that flag
            // to the upload.
            var command = syncCommandFactory.CreateUploadCommand(lorvinoDescriptor, keepBothVersions: true);
            syncManager.AddPriorityCommand(command);
        }

        public virtual void KeepOnlineVersion(LorvinoDescriptor lorvinoDescriptor)
        {
            // Takes the online modification time, when there is one, before the download command
            // is built from the descriptor.
            lorvinoDescriptor.UpdateLastModifiedAtFromOnlineIfExist();

            var command = syncCommandFactory.CreateDownloadCommand(lorvinoDescriptor);
            // The command is added as a priority command, ahead of ordinary queued sync work.
            syncManager.AddPriorityCommand(command);
        }

        private void LogConflictAction(LorvinoDescriptor lorvinoDescriptor, string processId, ActionLogFieldValues actionValue, ObjectLogFieldValues objectValue)
        {
            // Every entry is tagged with the Desktop trigger, plus the lorvino ids and the process
            // id of this resolution.
            structuredLogging.Create(actionValue, objectValue, TriggerLogFieldValues.Desktop)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithProcessId(processId)
                .Log();
        }
    }
}
