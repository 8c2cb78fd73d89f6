/*
 * Drives an editor from opening to a resting display state. TransitionState looks each state up in
 * the mappings, runs its step, writes the result to the editor view model and repeats until a
 * state has no step. A download ends one run at Downloading and starts another when the view model
 * invokes the callback it was given, while a pending sync waits for the uploaded hash to match or
 * the connection to drop.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Runs an editor through its display states: a state with a mapping is a step whose result is the
    /// next state, and the editor stays in the first state without one.
    /// </summary>
    public abstract class EditorStateMachine : IEditorStateMachine
    {
        private readonly ISyncManager syncManager;
        private readonly IObjectFactory syncCommandFactory;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        /// <summary>
        /// Lazy so that CreateMappings, which subclasses may override, is called on first use and
        /// not from this base constructor before a subclass's own constructor has run.
        /// </summary>
        private readonly Lazy<Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>>> mappings;

        protected EditorStateMachine(ISyncManager syncManager, IObjectFactory syncCommandFactory, IViewManager viewManager, IStructuredLogging structuredLogging, IConnectionHealthChecker connectionHealthChecker, IDialogDisplayer dialogDisplayer, I18n i18n)
        {
            this.syncManager = syncManager;
            this.syncCommandFactory = syncCommandFactory;
            this.connectionHealthChecker = connectionHealthChecker;
            this.mappings = new Lazy<Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>>>(this.CreateMappings);
        }

        public Task OpenLorvinoAsync(ICefEditorViewModel editorViewModel)
        {
            var args = new OpenLorvinoArgs { EditorViewModel = editorViewModel, LorvinoDescriptor = editorViewModel.LorvinoDescriptor };
            return this.TransitionState(args, EditorDisplayState.DetermineInitialState);
        }

        /// <summary>
        /// Made once, on the first transition. Without a lookup the editor opens the local copy; a
        /// download reopens the editor when the presentation has arrived.
        /// </summary>
        public virtual Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>> CreateMappings()
        {
            // One delegate serves both download states, so a first download and an update of the
            // online copy take the same path.
            Func<OpenLorvinoArgs, Task<EditorDisplayState>> startDownloading = this.StartDownloadingAsync;
            return new Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>>
            {
                { EditorDisplayState.DetermineInitialState, args => Task.FromResult(args.EditorViewModel.LorvinoLoadingDisplayState) },
                { EditorDisplayState.StartDownloadingLorvino, startDownloading },
                { EditorDisplayState.UpdatingOnlineLorvino, startDownloading },
                { EditorDisplayState.OpenOfflineCopy, args => Task.FromResult(args.EditorViewModel.LorvinoLoadingDisplayState) },
                { EditorDisplayState.UploadConflict, args => Task.FromResult(EditorDisplayState.ResolveConflict) },
                { EditorDisplayState.SyncPending, this.WaitForSyncAsync },
                { EditorDisplayState.Loading, args => Task.FromResult(EditorDisplayState.Opened) }
            };
        }

        protected async Task TransitionState(OpenLorvinoArgs args, EditorDisplayState state)
        {
            Func<OpenLorvinoArgs, Task<EditorDisplayState>> step;
            // Set before the loop so a state without a step is still shown; for example Loading
            // maps to Opened, which has no step, so the run stops at Opened.
            this.SetEditorState(args, state);
            while (this.mappings.Value.TryGetValue(state, out step))
            {
                state = await step(args);
                this.SetEditorState(args, state);
            }
        }

        protected virtual void SetEditorState(OpenLorvinoArgs args, EditorDisplayState nextState)
        {
            args.EditorViewModel.EditorDisplayState = nextState;
        }

        private Task<EditorDisplayState> StartDownloadingAsync(OpenLorvinoArgs args)
        {
            // The callback starts a new run from the view model's loading state at that moment;
            // Forget drops its task, so this step does not wait for it.
            args.EditorViewModel.SubscribeToLorvinoDescriptorForDownloadAndLoadStatus(
                () => this.TransitionState(args, args.EditorViewModel.LorvinoLoadingDisplayState).Forget());
            this.syncManager.AddPriorityCommand(this.syncCommandFactory.CreateDownloadCommand(args.LorvinoDescriptor));
            // Downloading has no step in these mappings, so the current run stops there until the
            // callback above starts the next one.
            return Task.FromResult(EditorDisplayState.Downloading);
        }

        /// <summary>
        /// Opens the presentation once its sync has brought the local and uploaded content together,
        /// or at once when the connection is or gets lost.
        /// </summary>
        private async Task<EditorDisplayState> WaitForSyncAsync(OpenLorvinoArgs args)
        {
            LorvinoDescriptor lorvinoDescriptor = args.LorvinoDescriptor;
            // When already offline there is nothing to wait for and the loading state is returned
            // at once.
            if (this.connectionHealthChecker.IsOnline)
            {
                // Each change of UploadedHash yields whether it now equals the local Hash, a
                // connection change yields true when it went offline, and the first true ends the
                // wait.
                await lorvinoDescriptor.OnPropertyChanges(x => x.UploadedHash)
                    .Select(_ => lorvinoDescriptor.Hash == lorvinoDescriptor.UploadedHash)
                    .Merge(this.connectionHealthChecker.StatusChanged.Select(isOnline => !isOnline))
                    .FirstAsync(isDone => isDone);
            }

            return args.EditorViewModel.LorvinoLoadingDisplayState;
        }
    }
}
