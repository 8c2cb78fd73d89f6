using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.Utils.IO
{
    /// <summary>
    /// Exports a presentation to a file: asks where to save it, shows the export's progress on the presentation's
    /// status while the product's exporter writes the file, and hands a failure to the exporter.
    /// </summary>
    public abstract class LorvinoFileExporter<TExportOptions> : ILorvinoFileExporter where TExportOptions : LorvinoFileExportOptions
    {
        private const int FakeProgressMaximum = 90;
        private const int FakeProgressStep = 9;

        private readonly IViewManager viewManager;
        private readonly ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter;
        private readonly IExportLoggingHelper exportLoggingHelper;
        private readonly IFakeProgressCreator fakeProgressCreator;

        /// <summary>
        /// The navigator, the strings and the schedulers are taken for the products' exporters.
        /// </summary>
        protected LorvinoFileExporter(IViewManager viewManager, IUriNavigator uriNavigator, ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter,
                                      I18n i18n, IExportLoggingHelper exportLoggingHelper, ISchedulerHelper schedulerHelper, IFakeProgressCreator fakeProgressCreator)
        {
            this.viewManager = viewManager;
            this.exportStatusViewModelGetter = exportStatusViewModelGetter;
            this.exportLoggingHelper = exportLoggingHelper;
            this.fakeProgressCreator = fakeProgressCreator;
        }

        public abstract ExportType ExportType { get; }

        /// <summary>
        /// The file's extension, with its dot.
        /// </summary>
        public abstract string Extension { get; }

        /// <summary>
        /// The extension, unless the exporter names its target further.
        /// </summary>
        public virtual string TargetName => Extension;

        /// <summary>
        /// The file type filter of the save dialog.
        /// </summary>
        public abstract I18nString GetFilterName();

        /// <summary>
        /// Null stops the export (a null path means the user chose no file).
        /// </summary>
        public abstract TExportOptions CreateExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath);

        public abstract Task<ExportFileCreationResult> CreateLorvinoFileAsync(TExportOptions options);

        public abstract Task HandleExportFailureAsync(LorvinoDescriptor lorvinoDescriptor, TExportOptions exportOptions, ExportFileCreationResult result);

        /// <summary>
        /// Asks over the main window where to save the file, named after the presentation's title.
        /// </summary>
        public async Task ExportLorvinoFileAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var selectedFilePath = this.viewManager.PromptUserFileSaveSelection(WindowId.MainWindow, GetFilterName().Value, GetFileName(lorvinoDescriptor));
            var options = CreateExportOptions(lorvinoDescriptor, selectedFilePath);
            if (options != null)
            {
                await ExportLorvinoFileAsync(lorvinoDescriptor, options);
            }
        }

        protected async Task ExportLorvinoFileAsync(LorvinoDescriptor lorvinoDescriptor, TExportOptions options)
        {
            var statusViewModel = GetStatusViewModel(lorvinoDescriptor);
            statusViewModel.ProgressPercentage = 0;
            statusViewModel.ExportState = FunctionalityProgressState.InProgress;
            this.exportLoggingHelper.LogExportProcessStarted(ExportType, lorvinoDescriptor);

            ExportFileCreationResult result;
            using (this.fakeProgressCreator.Create(statusViewModel, FakeProgressMaximum, FakeProgressStep))
            {
                result = await CreateLorvinoFileAsync(options);
            }

            if (!result.Success)
            {
                await HandleExportFailureAsync(lorvinoDescriptor, options, result);
                return;
            }

            statusViewModel.ProgressPercentage = 100;
            statusViewModel.ExportState = FunctionalityProgressState.Success;
            this.exportLoggingHelper.LogExportProcessSucceeded(ExportType, lorvinoDescriptor);
        }

        protected IExportStatusViewModel GetStatusViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            return this.exportStatusViewModelGetter.GetViewModel(lorvinoDescriptor.Lid);
        }

        private string GetFileName(LorvinoDescriptor lorvinoDescriptor)
        {
            var fileName = string.Join("_", (lorvinoDescriptor.Title ?? string.Empty).Split(Path.GetInvalidFileNameChars()));
            return fileName + Extension;
        }
    }
}
