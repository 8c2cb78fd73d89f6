/*
 * Exports a Lorvino descriptor to a ".pez" file by supplying the format-specific pieces of the
 * generic LorvinoFileExporter base: the extension, the file filter label, how export options are
 * built, how the file is created and how a failure is handled. ExportToPezAsync hands the
 * descriptor to the base class's ExportLorvinoFileAsync. File creation is delegated to
 * IPezFileCreator, and its ExportFileCreationResult is what HandleExportFailureAsync receives.
 * After a failure, a missing-asset error lets the user either export again with missing contents
 * ignored or reopen the descriptor.
 */
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.IO;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.IO;
using JalleRio.Windows.Core.Utils.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Common.Models.Log;
using JalleRio.Windows.Core.Utils.Analytics;
using JalleRio.Windows.Core.Models.Enums;

namespace Lorvino.Desktop.Utils.IO
{
    /// <summary>
    /// With the Shared creation policy, MEF gives every importer of IPezFileExporter in a container
    /// the same instance, so its fields are shared across exports.
    /// </summary>
    [Export(typeof(IPezFileExporter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PezFileExporter : LorvinoFileExporter<PezFileExportOptions>, IPezFileExporter, IFunctionality
    {
		#region Private fields
		private readonly IPezFileCreator pezFileCreator;
		private readonly IViewManager viewManager;
		private readonly ICoreDialogDisplayer dialogDisplayer;
		private readonly IUriNavigator uriNavigator;
        private readonly ILorvinoOpener lorvinoOpener;
        private readonly IExportLoggingHelper exportLoggingHelper;
        private readonly IStructuredLogging structuredLogging;
        private readonly I18n i18n;
        private readonly Dictionary<IExportStatusViewModel, IDisposable> fakeProgresses;
        private readonly ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter;
		#endregion

		#region Constructor
        /// <summary>
        /// Several services go both to the base constructor and into this class's own fields,
        /// because the overrides below call them directly.
        /// </summary>
        [ImportingConstructor]
        public PezFileExporter(IPezFileCreator pezFileCreator, IViewManager viewManager, ICoreDialogDisplayer dialogDisplayer, IUriNavigator uriNavigator, 
			ILorvinoOpener lorvinoOpener, IExportLoggingHelper exportLoggingHelper,
            IStructuredLogging structuredLogging, ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter, I18n i18n, ISchedulerHelper schedulerHelper, IFakeProgressCreator fakeProgressCreator) 
            : base(viewManager, uriNavigator, exportStatusViewModelGetter, i18n, exportLoggingHelper, schedulerHelper, fakeProgressCreator)
        {
			this.pezFileCreator = pezFileCreator;
			this.viewManager = viewManager;
			this.dialogDisplayer = dialogDisplayer;
			this.uriNavigator = uriNavigator;
            this.lorvinoOpener = lorvinoOpener;
            this.exportLoggingHelper = exportLoggingHelper;
            this.structuredLogging = structuredLogging;
            this.exportStatusViewModelGetter = exportStatusViewModelGetter;
            this.i18n = i18n;
            this.fakeProgresses = new Dictionary<IExportStatusViewModel, IDisposable>();
        }

        /// <summary>
        /// The exporter is always offered; there is no condition under which it reports itself
        /// unavailable.
        /// </summary>
        public bool IsAvailable => true;

        public override ExportType ExportType => ExportType.Pez;

        public override string Extension => ".pez";
        #endregion

        public void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            structuredLogging.LogUserClicksOnContextMenu(LorvinoFeatureName.Pez, lorvinoDescriptor);
        }

		public async Task ExportToPezAsync(LorvinoDescriptor lorvinoDescriptor)
		{
            await ExportLorvinoFileAsync(lorvinoDescriptor);
		}

		public override I18nString GetFilterName() => 
			i18n.PezFileFilter("Lorvino Classic");

	    /// <summary>
	    /// A null file path produces null options instead of options without a file name; a real
	    /// path gets options with the missing-content check left on (ignoreMissingContents false).
	    /// </summary>
	    public override PezFileExportOptions CreateExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath) =>
	        selectedFilePath != null
	            ? CreateExportOptions(lorvinoDescriptor, selectedFilePath, false)
	            : null;

        /// <summary>
        /// Virtual overload that the failure handler calls with true to build a second attempt that
        /// skips missing contents.
        /// </summary>
        public virtual PezFileExportOptions CreateExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath, bool ignoreMissingContents) =>
            new PezFileExportOptions(lorvinoDescriptor, selectedFilePath, Extension, ignoreMissingContents);

	    /// <summary>
	    /// The creator's result carries the Error value that HandleExportFailureAsync branches on.
	    /// </summary>
	    public override async Task<ExportFileCreationResult> CreateLorvinoFileAsync(PezFileExportOptions options) =>
	        await pezFileCreator.CreatePezFile(options.LorvinoDescriptor, options.FileName, options.IsIgnoringMissingContents);

	    /// <summary>
	    /// The failure is logged with the error's text and the status view model is put back to
	    /// Starting before the failure dialog is awaited. Only
	    /// ExportFileCreationError.AssetNotFound acts on the user's choice. For any other error, or
	    /// any other action, the dialog is the last step.
	    /// </summary>
	    public override async Task HandleExportFailureAsync(LorvinoDescriptor lorvinoDescriptor, PezFileExportOptions exportOptions, ExportFileCreationResult result)
	    {
		    var statusViewModel = GetStatusViewModel(lorvinoDescriptor);
            exportLoggingHelper.LogExportProcessFailed(ExportType.Pez, lorvinoDescriptor, result.Error.ToString());
            statusViewModel.ExportState = FunctionalityProgressState.Starting;

			// The dialog is shown for every error, but its selected action is only read in the
			// AssetNotFound branch below.
			var selectedAction = (await dialogDisplayer.ShowPezExportFailureAsync(result.Error)).SelectedAction;
			if (result.Error == ExportFileCreationError.AssetNotFound)
			{
				switch (selectedAction)
				{
				    case PezExportFailureAction.ExportAnyway:
				        // Reuses the descriptor and file name from the failed attempt, so the
				        // retry writes to the same path with missing contents ignored.
				        var options = CreateExportOptions(exportOptions.LorvinoDescriptor, exportOptions.FileName, true);
				        await ExportLorvinoFileAsync(lorvinoDescriptor, options);
				        break;
				    case PezExportFailureAction.TryAgain:
				        // TryAgain does not export; it opens the descriptor so the user can deal
				        // with the missing asset first.
				        lorvinoOpener.OpenLorvinoDescriptor(lorvinoDescriptor);
				        break;
				}
			}
		}
    }
}
