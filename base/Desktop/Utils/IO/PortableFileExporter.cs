/*
 * Exports a presentation as a .zip portable package. Options are made only when a file path is
 * given, the portable file creator runs its creation steps for the exporter's target type, and its
 * result kind is narrowed to an export result. A failure is logged, the status view model's export
 * state is set back to Starting, and a message box reports the error, with separate texts for a
 * full disk.
 */
using System.Reactive;
using System.Threading;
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
using JalleRio.Windows.Core.Utils.IO;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Exports a presentation to a portable package for one player, made by the product's portable file creator;
    /// a failure is told in a message box.
    /// </summary>
    public abstract class PortableFileExporter : LorvinoFileExporter<LorvinoFileExportOptions>
    {
        /// <summary>
        /// Passed into every PortableCreationArgs and shown in TargetName.
        /// </summary>
        private readonly PortableTargetType targetType;
        private readonly PortableFileCreator portableFileCreator;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly IExportLoggingHelper exportLoggingHelper;
        private readonly I18n i18n;

        protected PortableFileExporter(PortableTargetType targetType, PortableFileCreator portableFileCreator, IDialogDisplayer dialogDisplayer, IViewManager viewManager, IUriNavigator uriNavigator,
                                       ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter, I18n i18n, IExportLoggingHelper exportLoggingHelper,
                                       ISchedulerHelper schedulerHelper, IFakeProgressCreator fakeProgressCreator)
            : base(viewManager, uriNavigator, exportStatusViewModelGetter, i18n, exportLoggingHelper, schedulerHelper, fakeProgressCreator)
        {
            this.targetType = targetType;
            this.portableFileCreator = portableFileCreator;
            this.dialogDisplayer = dialogDisplayer;
            this.exportLoggingHelper = exportLoggingHelper;
            this.i18n = i18n;
        }

        public override ExportType ExportType => ExportType.Portable;

        public override string Extension => ".zip";

        /// <summary>
        /// The target type's enum name follows the extension, so the HTML5 exporter gives .zip
        /// (HTML5).
        /// </summary>
        public override string TargetName => Extension + " (" + this.targetType + ")";

        public override I18nString GetFilterName() => this.i18n.GetTranslatedFileExtensionFilter(Extension);

        /// <summary>
        /// A null path gives null options instead of options without a file.
        /// </summary>
        public override LorvinoFileExportOptions CreateExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath) =>
            selectedFilePath != null ? new LorvinoFileExportOptions(lorvinoDescriptor, selectedFilePath, Extension) : null;

        /// <summary>
        /// The export's progress is the base's; the creator's own is not shown.
        /// </summary>
        public override async Task<ExportFileCreationResult> CreateLorvinoFileAsync(LorvinoFileExportOptions options)
        {
            // With CancellationToken.None the creator's cancellation check never fires, so this
            // export runs its steps to the end or to an error.
            var creationArgs = new PortableCreationArgs(options.LorvinoDescriptor, this.targetType, options.FileName, CancellationToken.None);
            var kind = await this.portableFileCreator.CreatePortableFileAsync(creationArgs, Observer.Create<double>(progress => { }));
            // Every other kind, Cancelled and PdomConversionError included, maps to Unknown; only
            // NoSpaceOnDisk keeps its own error, which HandleExportFailureAsync checks to choose
            // its texts.
            return kind == PortableCreationResultKind.Success
                ? new ExportFileCreationResult(true)
                : new ExportFileCreationResult(kind == PortableCreationResultKind.NoSpaceOnDisk ? ExportFileCreationError.NoSpaceOnDisk : ExportFileCreationError.Unknown);
        }

        public override async Task HandleExportFailureAsync(LorvinoDescriptor lorvinoDescriptor, LorvinoFileExportOptions exportOptions, ExportFileCreationResult result)
        {
            // The error's enum name is what gets logged, for example NoSpaceOnDisk.
            this.exportLoggingHelper.LogExportProcessFailed(ExportType, lorvinoDescriptor, result.Error.ToString());
            // Set before the message box is awaited, so the state changes while the box is still
            // open.
            GetStatusViewModel(lorvinoDescriptor).ExportState = FunctionalityProgressState.Starting;
            var noSpace = result.Error == ExportFileCreationError.NoSpaceOnDisk;
            await this.dialogDisplayer.ShowMessageBoxAsync(noSpace ? this.i18n.PezExportNotEnoughDiskSpaceErrorMessage : this.i18n.PezExportUnkownErrorMessage,
                                                           noSpace ? this.i18n.PezExportNotEnoughDiskSpaceErrorTitle : this.i18n.PezExportUnknownErrorTitle)
                                      .WithOkButton(this.i18n);
        }
    }
}
