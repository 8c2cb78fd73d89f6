/*
 * Answers the co-editing editor page's interop calls locally. It serves a generated script of
 * sidebar strings, records connection changes, and handles the three sidebar choices offered when
 * the page goes offline or hits a conflict. Every call gets an empty response at once, and copying
 * or discarding continues in the background. A copy that is produced is opened through
 * OpenCopiedLorvinoIfAny. The handlers share LorvinoDescriptor from the base class and the editor
 * view model set through SetLorvinoViewModel.
 */
#region

using System;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.ViewModels;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xilium.CefGlue;
using JalleRio.Windows.Common.Logging.Models.LogFields;

#endregion

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    /// <summary>
    /// Answers the editor's co-editing calls locally; SetLorvinoViewModel must be called before
    /// any offline, discard or copy request arrives, since those handlers dereference the view
    /// model.
    /// </summary>
    public class FlashCoeditLorvinoHandler : BaseResourceLoaderWithUrlMapping, IFlashCoeditLorvinoHandler
    {
        #region Static fields and constants

        /// <summary>
        /// Keys written into the sidebar script, one assignment per key in this order; each key
        /// becomes an index of the sidebari18n array.
        /// </summary>
        private static readonly string[] LocalizedStringIds =
        {
            "CoeditEditorSidebarOfflineTitle",
            "CoeditEditorSidebarOfflineSubtitle",
            "CoeditEditorSidebarOfflineMessage1",
            "CoeditEditorSidebarOfflineMessage2",
            "CoeditEditorSidebarOfflineSaveACopyButtonTitle",
            "CoeditEditorSidebarOfflineSaveACopyButtonSubtitle",
            "CoeditEditorSidebarOfflineContinueButtonTitle",
            "CoeditEditorSidebarConflictTitle",
            "CoeditEditorSidebarConflictMessage1",
            "CoeditEditorSidebarConflictKeepMyVersionButtonTitle",
            "CoeditEditorSidebarConflictKeepMyVersionButtonSubtitle",
            "CoeditEditorSidebarConflictMessage2",
            "CoeditEditorSidebarConflictDiscardButtonTitle",
            "CoeditEditorSidebarConflictDiscardButtonSubtitle",
            "CoeditEditorSidebarConflictMessage3"
        };

        #endregion

        #region Instance fields

        private readonly I18n i18n;
        private readonly IStructuredLogging structuredLogging;
        private readonly ILorvinoOpener lorvinoOpener;
        private readonly ICoreConflictResolver conflictResolver;
        private readonly ILorvinoCopier lorvinoCopier;
        
        /// <summary>
        /// Null until SetLorvinoViewModel runs and replaced by each later call; handlers read it
        /// when they run, so the delayed discard uses whichever view model is current 333 ms after
        /// the request.
        /// </summary>
        private ICoreEditorViewModel editorViewModel;

        #endregion

        #region Constructors

        public FlashCoeditLorvinoHandler(ICefRequestResponseFactory cefRequestResponseFactory, I18n i18n, 
            IStructuredLogging structuredLogging, ILorvinoOpener lorvinoOpener, 
            ICoreConflictResolver conflictResolver, ILorvinoCopier lorvinoCopier) : base(cefRequestResponseFactory)
        {
            this.i18n = i18n;
            this.structuredLogging = structuredLogging;
            this.lorvinoOpener = lorvinoOpener;
            this.conflictResolver = conflictResolver;
            this.lorvinoCopier = lorvinoCopier;
        }

        #endregion

        #region IFlashCoeditLorvinoHandler implementation

        public void SetLorvinoViewModel(ICoreEditorViewModel viewModel)
        {
            editorViewModel = viewModel;
        }
        #endregion
        #region Private and protected methods

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new RegexUrlActionMapping(@"^https:\/\/lorvino\.com\/[^\/]+\/edit\/sidebari18n\.js$", LoadLocalization),
                new StartsWithUrlActionMapping(@"https://interop_service/collab_connection_online/", EditorWentOnline),
                new StartsWithUrlActionMapping(@"https://interop_service/collab_connection_offline/", EditorWentOffline),
                new ExactUrlActionMapping("https://interop_service/save_a_copy/", MakeACopyAndOpenIt),
                new ExactUrlActionMapping("https://interop_service/keep_my_version/", MakeACopyDownloadChangesAndOpenCopy),
                new ExactUrlActionMapping("https://interop_service/discard_my_changes/", DiscardMyChanges)
            };
        }

        /// <summary>
        /// Builds a JavaScript snippet that declares sidebari18n and assigns each translation as a
        /// single-quoted literal; the request and regex groups are not used.
        /// </summary>
        private CefRequestResponse LoadLocalization(CefRequest ignored, string[] matchedGroups)
        {
            var sb = new StringBuilder();
            sb.AppendLine("var sidebari18n = [];");
            
            foreach (var stringId in LocalizedStringIds)
            {
                // Single quotes are backslash-escaped so the literal stays closed: a translation
                // Don't becomes 'Don\'t'.
                var localizedString = i18n.GetTranslation(stringId).Value.Replace("'", @"\'");
                sb.AppendLine($"sidebari18n['{stringId}'] = '{localizedString}';");
            }

            return sb.ToString().ToResponse();
        }

        private CefRequestResponse EditorWentOnline(CefRequest request)
        {
            // The page makes its co-edit connection calls only while it co-edits this presentation.
            LorvinoDescriptor.LorvinoState.IsCoeditEnabled = true;
            return GetEmptyResponse();
        }

        private CefRequestResponse EditorWentOffline(CefRequest request)
        {
            // Going offline also sets the flag, so either connection call marks the presentation
            // as co-edited.
            LorvinoDescriptor.LorvinoState.IsCoeditEnabled = true;
            // An empty or non-numeric body leaves the count at 0 because TryParse's result is
            // ignored, so only the flag changes. For body "3" the save and sidebar follow; for "0"
            // or "-1" neither happens.
            int.TryParse(GetPostDataContentAsString(request.PostData), out var numberOfUnsyncedCommands);
            // Any unsynced command triggers a save and the offline sidebar.
            if (numberOfUnsyncedCommands > 0)
            {
                editorViewModel.SaveLorvinoIfNeeded();
                editorViewModel.ShowCoeditOfflineSidebar();
            }
            return GetEmptyResponse();
        }
        
        private CefRequestResponse MakeACopyAndOpenIt(CefRequest request)
        {
            // The copy is started but not awaited, so the page's request completes while copying
            // and opening continue.
            MakeACopyOfCoeditLorvinoAndOpenItAsync().Forget();

            return GetEmptyResponse();
        }


        private CefRequestResponse MakeACopyDownloadChangesAndOpenCopy(CefRequest request)
        {
            MakeACopyDownloadChangesAndOpenCopyAsync().Forget();

            return GetEmptyResponse();
        }

        private CefRequestResponse DiscardMyChanges(CefRequest request)
        {
            // The discard is scheduled 333 ms later on a timer, so the empty response is returned
            // before the view model is asked to discard.
            PerformActionWithDelay(() => editorViewModel.DiscardLocalChangesOfCoeditLorvinoAsync().Forget(), 333);

            return GetEmptyResponse();
        }

        /// <summary>
        /// Logs the attempt, waits for a synced copy, logs success, then opens the copy. If the
        /// copier throws, the success entry and the opening are skipped. Both entries carry the
        /// original presentation's ids.
        /// </summary>
        public virtual async Task MakeACopyOfCoeditLorvinoAndOpenItAsync()
        {
            structuredLogging
                .Create(ActionLogFieldValues.MakeACopy, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.Flash)
                .WithLorvinoIds(LorvinoDescriptor)
                .Log();

            var copyOfCoeditLorvino = await lorvinoCopier.MakeASyncedCopyAsync(LorvinoDescriptor);

            structuredLogging
                .Create(ActionLogFieldValues.MakeACopySuccess, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.Flash)
                .WithLorvinoIds(LorvinoDescriptor)
                .Log();

            OpenCopiedLorvinoIfAny(copyOfCoeditLorvino);
        }

        public virtual async Task MakeACopyDownloadChangesAndOpenCopyAsync()
        {
            structuredLogging
                .Create(ActionLogFieldValues.KeepMyVersions, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.Flash)
                .WithLorvinoIds(LorvinoDescriptor)
                .Log();

            // A null result leaves the current editor open, since OpenCopiedLorvinoIfAny then does
            // nothing.
            var copyLorvinoDescriptor = await conflictResolver.KeepBothAndReturnWithCopy(LorvinoDescriptor);

            structuredLogging
                .Create(ActionLogFieldValues.MakeACopySuccess, ObjectLogFieldValues.Lorvino,
                    TriggerLogFieldValues.Flash)
                .WithLorvinoIds(LorvinoDescriptor)
                .Log();

            OpenCopiedLorvinoIfAny(copyLorvinoDescriptor);
        }

        /// <summary>
        /// Null means no copy exists and nothing happens. Otherwise, on the UI thread, the current
        /// editor is asked to close before the copy opens. The UI work is queued and not awaited,
        /// so this method returns first.
        /// </summary>
        public virtual void OpenCopiedLorvinoIfAny(LorvinoDescriptor copyOfCoeditLorvino)
        {
            if (copyOfCoeditLorvino != null)
            {
                this.ExecuteOnUIThreadAsync(() =>
                {
                    editorViewModel.TryClose();
                    lorvinoOpener.OpenLorvinoDescriptor(copyOfCoeditLorvino);
                });
            }
        }

        public virtual void PerformActionWithDelay(Action action, int delayInMs)
        {
            // The timer fires once after the delay on Rx's default scheduler, so the action runs
            // off the caller's thread. The subscription is never disposed, so a scheduled action
            // cannot be cancelled.
            Observable.Timer(TimeSpan.FromMilliseconds(delayInMs)).Subscribe(_ => action());
        }

        #endregion
    }
}
