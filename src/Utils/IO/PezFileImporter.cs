/*
 * Imports ".pez" files, started either from a file picker or from a dropped file, and tracks each
 * import in its own status entry. Every import gets a session key from GenerateRandomKey(8), used
 * as the process id on its structured log entries so that attempt, cancel and filename records can
 * be matched up. Both entry points lead to Import(sessionId, path, isDragAndDrop), which adds a
 * status view model, builds a PezImportSession from the injected services and runs the import with
 * missing media not ignored. On failure, HandleImportFailed shows a dialog, allows one retry that
 * ignores missing media, and removes the status entry if the import still failed or was cancelled.
 */
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Interfaces.Localization;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Utils.Lorvino;
using JalleRio.Windows.Common.Utils.IO;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Models.Platform;
using Lorvino.Desktop.Interfaces.IO;
using JalleRio.Windows.Common.Extensions;
using JalleRio.Windows.Core.Models.Feature;
using JalleRio.Windows.Core.Utils.Analytics;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models.Log;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.ViewModels.Feature;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Services.ExportFormat;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Experiment;

namespace Lorvino.Desktop.Utils.IO
{
    /// <summary>
    /// The Shared policy means one importer instance serves all imports; per-import state lives in
    /// the session objects it creates, not in its fields.
    /// </summary>
    [Export(typeof(IPezFileImporter))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class PezFileImporter : IPezFileImporter, IFunctionality
	{
		#region Private Fields

		/// <summary>
		/// Passed by CreateNewSession into each PezImportSession rather than used by this class's
		/// own methods.
		/// </summary>
		private readonly ICompressionLibrary compressionLibrary;
		private readonly IUserStoragePathProvider userStoragePathProvider;
		private readonly IProductCapabilities productCapabilities;
		private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
		private readonly IFileManager fileManager;
		private readonly ISerializationHelper serializationHelper;
		private readonly ILorvinoStore lorvinoStore;
		private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IFontUpdater fontUpdater;
        private readonly ISyncManager syncManager;
        private readonly ICoreDialogDisplayer dialogDisplayer;
        private readonly IViewManager viewManager;
        private readonly IStructuredLogging structuredLogging;
        private readonly IMediaManager mediaManager;
        private readonly IImportStatusDisplayer importStatusDisplayer;
        private readonly ILorvinoOpener lorvinoOpener;
        private readonly IPezStructureImporter pezStructureImporter;
        /// <summary>
        /// Produces the session keys that link all log entries of one import.
        /// </summary>
        private readonly IKeyGenerator keyGenerator;
        private readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;
        private readonly ILorvinoCountDisplayer lorvinoCountDisplayer;
        private readonly I18n i18n;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IFakeProgressCreator fakeProgressCreator;
        
		#endregion Private Fields

		#region Constructor

		[ImportingConstructor]
        public PezFileImporter(
            ICompressionLibrary compressionLibrary, 
            IUserStoragePathProvider userStoragePathProvider,
            IProductCapabilities productCapabilities, 
            ICoreLorvinoXmlProcessor lorvinoXmlProcessor, 
            IFileManager fileManager, 
            ISerializationHelper serializationHelper, 
            ILorvinoStore lorvinoStore,
            IThumbnailImageCache thumbnailImageCache, 
            IConnectionHealthChecker connectionHealthChecker, 
            IFontUpdater fontUpdater,
            ISyncManager syncManager,
            ICoreDialogDisplayer dialogDisplayer,
            IViewManager viewManager,
            IStructuredLogging structuredLogging,
            IMediaManager mediaManager,
            IImportStatusDisplayer importStatusDisplayer,
            ILorvinoOpener lorvinoOpener,
            IPezStructureImporter pezStructureImporter,
            IKeyGenerator keyGenerator,
            ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            ILorvinoCountDisplayer lorvinoCountDisplayer,
            I18n i18n,
            ISchedulerHelper schedulerHelper,
            IFakeProgressCreator fakeProgressCreator)
		{
			this.compressionLibrary = compressionLibrary;
			this.userStoragePathProvider = userStoragePathProvider;
			this.productCapabilities = productCapabilities;
			this.lorvinoXmlProcessor = lorvinoXmlProcessor;
			this.fileManager = fileManager;
			this.serializationHelper = serializationHelper;
			this.lorvinoStore = lorvinoStore;
			this.thumbnailImageCache = thumbnailImageCache;
            this.connectionHealthChecker = connectionHealthChecker;
            this.fontUpdater = fontUpdater;
            this.syncManager = syncManager;
            this.dialogDisplayer = dialogDisplayer;
            this.viewManager = viewManager;
            this.structuredLogging = structuredLogging;
            this.mediaManager = mediaManager;
            this.importStatusDisplayer = importStatusDisplayer;
            this.lorvinoOpener = lorvinoOpener;
            this.pezStructureImporter = pezStructureImporter;
            this.keyGenerator = keyGenerator;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
            this.lorvinoCountDisplayer = lorvinoCountDisplayer;
            this.i18n = i18n;
            this.schedulerHelper = schedulerHelper;
            this.fakeProgressCreator = fakeProgressCreator;
        }

		#endregion

		public bool IsAvailable => true;

		/// <summary>
		/// Picker-based import: logs an attempt, asks for a file, and logs a cancel if nothing was
		/// chosen. Otherwise it logs the chosen filename and runs the shared import with
		/// isDragAndDrop false.
		/// </summary>
		public async Task Import()
		{
            var sessionId = keyGenerator.GenerateRandomKey(8);
            CreateImportLogEntry(sessionId).LogWithStatus(StatusLogFieldValues.attempt);

			// Same filter label text that PezFileExporter.GetFilterName builds.
			var importFilterName = i18n.PezFileFilter("Lorvino Classic").Value;
            var filePath = viewManager.PromptUserFileSelection(null, importFilterName);
			// Null and empty paths are both treated as a cancel, and the method returns before any
			// status entry is created, so there is nothing to clean up.
			if (string.IsNullOrEmpty(filePath))
			{
                CreateImportLogEntry(sessionId).LogWithStatus(StatusLogFieldValues.cancel);
				return;
			}

		    // The filename goes into a separate entry without a status field, after the attempt
		    // entry and under the same process id.
		    CreateImportLogEntry(sessionId).WithField("filename", filePath).Log();
			await Import(sessionId, filePath, false);
		}

        /// <summary>
        /// Builds a fresh entry on every call; only the shared process id ties the separate log
        /// records together.
        /// </summary>
        private IStructuredLogEntry CreateImportLogEntry(string sessionId) =>
            structuredLogging.Create(ActionLogFieldValues.import, ObjectLogFieldValues.pezFile, TriggerLogFieldValues.file)
                .WithProcessId(sessionId);

		/// <summary>
		/// Drop-based import. When Lorvino creation is disabled, only an informational message box
		/// is shown: nothing is logged and no import session starts.
		/// </summary>
		public async Task ImportDroppedPezFile(string pezFilePath)
		{
            if (!productCapabilities.IsLorvinoCreationEnabled)
            {
                await dialogDisplayer.ShowMessageBoxAsync(i18n.UseShareInsteadOfPezImport, i18n.CannotOpenPezFile).WithImage(new MessageBoxImage(CommonResources.DialogExportWarningIcon, 71, 55)).WithOkButton(i18n, preventCollapsing: true);
            }
            else
            {
                var sessionId = keyGenerator.GenerateRandomKey(8);
                // Unlike the picker flow, the filename is known up front, so the attempt and the
                // filename are logged in a single entry with the drop trigger.
                structuredLogging.Create(ActionLogFieldValues.import, ObjectLogFieldValues.pezFile, TriggerLogFieldValues.drop).WithProcessId(sessionId).WithField("filename", pezFilePath).LogWithStatus(StatusLogFieldValues.attempt);
                await Import(sessionId, pezFilePath, true);
            }
		}

		/// <summary>
		/// The status entry is added before the session is built so that the session can report
		/// progress into it. The first run passes false to ImportPezFile, so missing media counts
		/// as an error. On success the status entry is left in place.
		/// </summary>
		public virtual async Task Import(string sessionId, string pezFilePath, bool isDragAndDrop)
		{
			var newStatusViewModel = importStatusDisplayer.AddNewImportSessionStatusViewModel();
			var importSession = CreateNewSession(sessionId, pezFilePath, newStatusViewModel, isDragAndDrop);
			var importResult = await importSession.ImportPezFile(false);
			if (!importResult.Success)
            {
				await HandleImportFailed(importSession, importResult, newStatusViewModel, sessionId);
            }
		}

		/// <summary>
		/// A Cancel error removes the status entry without showing any dialog. Every other error
		/// shows the failure dialog. Only AssetNotFoundInRepo together with ImportAnyway runs the
		/// same session again, this time ignoring missing media. For example, if that retry
		/// succeeds the entry stays; for any other error the dialog closes and the entry is
		/// removed.
		/// </summary>
		public virtual async Task HandleImportFailed(IPezImportSession session, PezFileImportResult result, IImportStatusViewModel statusViewModel, string sessionId)
		{
			// Starts as the original result, so when there is no retry the original failure
			// decides whether the entry is removed.
			var newImportResult = result;
		    if (result.Error == PezFileImportError.Cancel)
		    {
		        importStatusDisplayer.RemoveImportSession(statusViewModel);
		        return;
		    }

            var dialogResult = await dialogDisplayer.ShowPezImportFailureAsync(result.Error);
			if (result.Error == PezFileImportError.AssetNotFoundInRepo)
			{
				if (dialogResult.SelectedAction == PezImportFailureAction.ImportAnyway)
				{
					// The retry reuses the same session and status view model. Its result is
					// checked once below, so a second failure removes the entry without another
					// dialog.
					newImportResult = await session.ImportPezFile(ignoreMissingMedia: true);
				}
			}

			if (!newImportResult.Success)
			{
				importStatusDisplayer.RemoveImportSession(statusViewModel);
			}
		}

	    
		/// <summary>
		/// Virtual factory creating one new session per import, carrying the file path, session
		/// key, drag-and-drop flag and status view model along with the shared services.
		/// </summary>
		public virtual IPezImportSession CreateNewSession(string sessionId, string pezFilePath, IImportStatusViewModel importStatusViewModel, bool isDragAndDrop) => 
            new PezImportSession(userStoragePathProvider, lorvinoStore, productCapabilities, thumbnailImageCache, compressionLibrary, syncManager, dialogDisplayer, structuredLogging, 
                lorvinoOpener, importStatusViewModel, localLorvinoCountDisplayer, lorvinoCountDisplayer, pezStructureImporter,
			    schedulerHelper, fakeProgressCreator, pezFilePath, sessionId, isDragAndDrop);
	    
    }
}
