/*
 * Extends the base editor state machine with the core editor's states. It takes the base table
 * that maps each EditorDisplayState to an async handler returning the next state, and adds or
 * replaces entries in it. StartDownloading and StartUploadingCoeditOfflineChanges subscribe the
 * view model to descriptor status, then call TransitionState with a starting state. When the
 * injected lookup answers DecisionNeeded, the initial-state handler fetches the online XML version
 * with a two-second limit, saves it on the descriptor and asks the lookup again. The other
 * handlers queue a priority upload, refresh the descriptor from the remote copy, or turn a
 * conflict choice into a state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.ViewModels.Interfaces;

using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;

using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Lorvino;


namespace Lorvino.Desktop.Utils.Lorvino
{
    /// <summary>
    /// One shared instance serves every editor, so the fields hold only injected services; per-call
    /// data travels in the OpenLorvinoArgs passed to each handler.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreEditorStateMachine : EditorStateMachine, ICoreEditorStateMachine
    {
        private readonly IInitialEditorStateLookup initialEditorStateLookup;
        private readonly ICoreConflictResolver conflictResolver;
        private readonly ISyncManager syncManager;
        private readonly IObjectFactory syncCommandFactory;
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly ILorvinoService lorvinoService;
        private readonly IRemoteLorvinoProcessor remoteLorvinoProcessor;
        private readonly ILorvinoStore lorvinoStore;


        /// <summary>
        /// syncManager and syncCommandFactory go to the base and are also kept here, because the
        /// upload handler uses them directly.
        /// </summary>
        public CoreEditorStateMachine(IInitialEditorStateLookup initialEditorStateLookup, ICoreConflictResolver conflictResolver, ISyncManager syncManager, IObjectFactory syncCommandFactory, ILorvinoXmlService lorvinoXmlService, IViewManager viewManager, IStructuredLogging structuredLogging, IConnectionHealthChecker connectionHealthChecker, ILorvinoService lorvinoService, IDialogDisplayer dialogDisplayer, IRemoteLorvinoProcessor remoteLorvinoProcessor, ILorvinoStore lorvinoStore, I18n i18n)
            : base(syncManager, syncCommandFactory, viewManager, structuredLogging, connectionHealthChecker, dialogDisplayer, i18n)
        {
            this.initialEditorStateLookup = initialEditorStateLookup;
            this.conflictResolver = conflictResolver;
            this.syncManager = syncManager;
            this.syncCommandFactory = syncCommandFactory;
            this.lorvinoXmlService = lorvinoXmlService;
            this.lorvinoService = lorvinoService;
            this.remoteLorvinoProcessor = remoteLorvinoProcessor;
            this.lorvinoStore = lorvinoStore;
        }

        public async Task StartDownloading(ICoreEditorViewModel editorViewModel)
        {
            var args = new OpenLorvinoArgs { EditorViewModel = editorViewModel, LorvinoDescriptor = editorViewModel.LorvinoDescriptor };
            // The subscription is made before the transition so that status changes raised while
            // the download state runs reach ReloadEditor.
            editorViewModel.SubscribeToLorvinoDescriptorForDownloadAndLoadStatus(editorViewModel.ReloadEditor);

            await TransitionState(args, EditorDisplayState.StartDownloadingLorvino);
        }

        public async Task StartUploadingCoeditOfflineChanges(ICoreEditorViewModel editorViewModel)
        {
            var args = new OpenLorvinoArgs { EditorViewModel = editorViewModel, LorvinoDescriptor = editorViewModel.LorvinoDescriptor };
            editorViewModel.SubscribeToLorvinoDescriptorForUploadStatus(editorViewModel.NotifyOtherEditorsAboutChanges);

            await TransitionState(args, EditorDisplayState.StartCoeditOfflineChangesUpload);
        }

        /// <summary>
        /// The base mappings are built first; assigning the same keys below replaces those base
        /// handlers and adds the new ones.
        /// </summary>
        public override Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>> CreateMappings()
        {
            Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>> mappings = base.CreateMappings();

            mappings[EditorDisplayState.DetermineInitialState] = async args =>
            {
                var initialEditorState = await this.initialEditorStateLookup.GetInitialEditorStateAsync(args);
                // Any answer other than DecisionNeeded is final, and no network call is made.
                if (initialEditorState != EditorDisplayState.DecisionNeeded)
                {
                    return await Task.FromResult(initialEditorState);
                }

                // A request slower than two seconds raises TimeoutException, which is caught and
                // replaced by a new empty result instead of failing the transition.
                var versionResult =
                    await this.GetOnlineLorvinoXmlVersionAsync(args)
                        .ToObservable()
                        .Timeout(TimeSpan.FromSeconds(2))
                        .Catch<ServiceRequestResult<OnlineLorvinoXmlVersionResult>, TimeoutException>(
                            _ => Observable.Return(new ServiceRequestResult<OnlineLorvinoXmlVersionResult>()));

                // Without a valid version the editor falls back to the view model's loading state
                // rather than deciding further.
                if (!versionResult.IsValidResult())
                {
                    return args.EditorViewModel.LorvinoLoadingDisplayState;
                }

                // The online version is stored on the same descriptor the lookup reads, and saved,
                // before the second lookup; if that lookup still answers DecisionNeeded, the
                // loading state is returned, so this handler never yields DecisionNeeded.
                args.LorvinoDescriptor.OnlineVersion = versionResult.Content.Version;
                await this.lorvinoStore.SaveLorvinoDescriptorAsync(args.LorvinoDescriptor);

                initialEditorState = await this.initialEditorStateLookup.GetInitialEditorStateAsync(args);

                return initialEditorState == EditorDisplayState.DecisionNeeded ? args.EditorViewModel.LorvinoLoadingDisplayState : initialEditorState;
            };

            // Cancel and KeepBoth leave the editor Loaded, KeepOfflineVersion goes to the loading
            // state and KeepOnlineVersion to SyncPending; any other strategy value makes the
            // indexer throw KeyNotFoundException.
            mappings[EditorDisplayState.ResolveConflict] = async args =>
            {
                var conflictResolution = await conflictResolver.ResolveConflictInEditorAsync(args.EditorViewModel.LorvinoDescriptor);
                Dictionary<CoreConflictResolutionStrategy, EditorDisplayState> strategyMap = new Dictionary<CoreConflictResolutionStrategy, EditorDisplayState>
                {
                    {CoreConflictResolutionStrategy.Cancel, EditorDisplayState.Loaded},
                    {CoreConflictResolutionStrategy.KeepBoth, EditorDisplayState.Loaded},
                    {CoreConflictResolutionStrategy.KeepOfflineVersion, args.EditorViewModel.LorvinoLoadingDisplayState},
                    {CoreConflictResolutionStrategy.KeepOnlineVersion, EditorDisplayState.SyncPending}
                };

                return strategyMap[conflictResolution];
            };

            // The upload is only queued through AddPriorityCommand; UploadStarted is returned at
            // once, without waiting for the upload to finish.
            mappings[EditorDisplayState.StartCoeditOfflineChangesUpload] = async args =>
            {
                var lorvinoDescriptor = args.LorvinoDescriptor;

                IUploadCommand uploadCommand = this.syncCommandFactory.CreateUploadCommand(lorvinoDescriptor, true);
                this.syncManager.AddPriorityCommand(uploadCommand);

                return await Task.FromResult(EditorDisplayState.UploadStarted);
            };

            // A null remote result leaves the descriptor unchanged; either way the next state is
            // ResolveConflict.
            mappings[EditorDisplayState.FetchingRemoteLorvino] = async (args) =>
            {
                RemoteLorvino remoteLorvino = await this.lorvinoService.GetRemoteLorvinoAsync(args.LorvinoDescriptor.Oid);

                if (remoteLorvino != null)
                {
                    this.remoteLorvinoProcessor.UpdateLorvinoDescriptor(remoteLorvino, args.LorvinoDescriptor);
                }

                return await Task.FromResult(EditorDisplayState.ResolveConflict);
            };

            return mappings;
        }

        /// <summary>
        /// Virtual so a subclass can replace the version request that the DecisionNeeded path calls
        /// before its two-second timeout.
        /// </summary>
        public virtual async Task<ServiceRequestResult<OnlineLorvinoXmlVersionResult>> GetOnlineLorvinoXmlVersionAsync(OpenLorvinoArgs args)
        {
            return await this.lorvinoXmlService.GetOnlineLorvinoXmlVersionAsync(args.LorvinoDescriptor.Oid).IgnoreAllErrorsReturnDefault(new ServiceRequestResult<OnlineLorvinoXmlVersionResult>());
        }

        /// <summary>
        /// A null view model ends the call without setting any state or calling the base. On
        /// Opened, a core view model that needs a reload is reloaded before the base applies the
        /// state; other view model types skip the reload.
        /// </summary>
        protected override void SetEditorState(OpenLorvinoArgs args, EditorDisplayState nextState)
        {
            if (args.EditorViewModel == null)
            {
                return;
            }

            var coreEditorViewModel = args.EditorViewModel as ICoreEditorViewModel;
            if (nextState == EditorDisplayState.Opened && coreEditorViewModel != null && coreEditorViewModel.IsReloadNeeded)
            {
                coreEditorViewModel.ReloadEditor();
            }

            base.SetEditorState(args, nextState);
        }
    }    
}
