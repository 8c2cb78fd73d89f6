/*
 * Works out the opening state of a presentation's editor. It asks the sync manager which sync
 * action is due, then writes the connection state and a derived sync action, sync status and next
 * action into the arguments. The rules that a subclass's Initialize returns then decide the state
 * from those arguments, and DecisionNeeded is the answer when no rule matches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Finds out the presentation's connection and sync state, then walks the rules in the order
    /// Initialize gives them: the first whose condition holds gives the initial state.
    /// </summary>
    public abstract class InitialEditorStateLookup : IInitialEditorStateLookup
    {
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISyncCommandManager syncCommandManager;

        protected InitialEditorStateLookup(IConnectionHealthChecker connectionHealthChecker, ISyncCommandManager syncCommandManager)
        {
            this.connectionHealthChecker = connectionHealthChecker;
            this.syncCommandManager = syncCommandManager;
        }

        /// <summary>
        /// Called anew on each lookup. Each key is a condition on the filled-in arguments, and its
        /// value picks the state.
        /// </summary>
        public abstract Dictionary<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>> Initialize();

        public async Task<EditorDisplayState> GetInitialEditorStateAsync(OpenLorvinoArgs args)
        {
            LorvinoDescriptor lorvinoDescriptor = args.LorvinoDescriptor;
            SyncAction dueAction = await this.syncCommandManager.DetermineSyncActionAsync(lorvinoDescriptor);
            bool isOnlineChanged = lorvinoDescriptor.SyncedVersion < lorvinoDescriptor.OnlineVersion;

            // These fields are set before any rule runs, because the rule conditions read them.
            args.IsOnline = this.connectionHealthChecker.IsOnline;
            args.SyncAction = dueAction == SyncAction.UploadWithMetadataOnly ? SyncAction.Upload : dueAction;
            // For example, None gives Completed. UploadWithMetadataOnly gives OutOfSync, as does
            // Upload with SyncedVersion 3 below OnlineVersion 5. Upload with both versions at 5
            // gives NotCompleted, and so does Download.
            args.SyncStatus = dueAction == SyncAction.None ? SyncStatus.Completed : dueAction == SyncAction.UploadWithMetadataOnly || (dueAction == SyncAction.Upload && isOnlineChanged) ? SyncStatus.OutOfSync : SyncStatus.NotCompleted;
            // A download is queued as the next action only for a presentation with no
            // SyncedVersion, that is, one never synced here.
            args.NextSyncAction = dueAction == SyncAction.Download && lorvinoDescriptor.SyncedVersion == null ? SyncAction.Download : SyncAction.None;

            foreach (KeyValuePair<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>> rule in this.Initialize())
            {
                if (rule.Key(args))
                {
                    return rule.Value(args);
                }
            }

            return EditorDisplayState.DecisionNeeded;
        }
    }
}
