/*
 * Opens the app's modal dialogs and hands back their results. Each Show method gets a view model,
 * either built here with a fresh helper from GetNewLocalizedVMHelper or resolved from the
 * dependency container, and may start its initialization. It then passes the view model to the
 * inherited DisplayDialogAsync or DisplayDialog and returns what that yields. Every view model
 * sits in a using block, so it is disposed once the dialog result has been produced. The three
 * share dialog methods first write a structured open event, and they differ in the flag passed to
 * initialization and in the open source they record.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Models.Dialog;
using Lorvino.Desktop.ViewModels.Dialogs;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Keyboard;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Desktop.Dialogs.Components;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Logging;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Models.Dialog;
using JalleRio.Windows.Desktop.ViewModels;
using JalleRio.Windows.Desktop.ViewModels.Dialogs;

namespace Lorvino.Desktop.Utils
{
    /// <summary>
    /// The shared creation policy makes the composition container give every importer one instance
    /// of this displayer, so the instance keeps no per-dialog state and each view model lives only
    /// inside one Show call.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreDialogDisplayer : DialogDisplayer, ICoreDialogDisplayer
    {
        /// <summary>
        /// Passed to the view models that are built directly in this class, together with a fresh
        /// localized helper.
        /// </summary>
        private readonly I18n i18n;
        private readonly ILocalizationManager localizationManager;
        /// <summary>
        /// Given only to the conflict resolution view model.
        /// </summary>
        private readonly ICustomIntervalFormatter customIntervalFormatter;
        /// <summary>
        /// Resolves the share, feedback and present view models for each call; those view models
        /// are still disposed here by their using blocks.
        /// </summary>
        private readonly IDependencyContainer container;
        private readonly ILorvinoMigrationManager lorvinoMigrationManager;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IStructuredLogging structuredLogging;

        /// <summary>
        /// Only i18n, localizationManager, container and the message box factory go to the base
        /// class; the remaining services are kept in fields here.
        /// </summary>
        public CoreDialogDisplayer(I18n i18n, ILocalizationManager localizationManager,
            ICustomIntervalFormatter customIntervalFormatter, IDependencyContainer container, IStructuredLogging structuredLogging,
            ILorvinoMigrationManager lorvinoMigrationManager, IUserStoragePathProvider userStoragePathProvider, IFluentMessageBoxFactory fluentMessageBoxFactory)
            : base(i18n, localizationManager, container, fluentMessageBoxFactory)
        {
            this.i18n = i18n;
            this.localizationManager = localizationManager;
            this.customIntervalFormatter = customIntervalFormatter;
            this.container = container;
            this.lorvinoMigrationManager = lorvinoMigrationManager;
            this.userStoragePathProvider = userStoragePathProvider;
            this.structuredLogging = structuredLogging;
        }
        public override async Task<ExportPresentationDialogResult> ShowExportPresentationDialogAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // Only the descriptor's title reaches the view model. Awaiting inside the using keeps
            // the view model alive until the dialog returns, and disposes it before the result
            // reaches the caller.
            using (var viewModel = new CoreExportPresentationDialogViewModel(this.GetNewLocalizedVMHelper(), lorvinoDescriptor.Title))
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public override async Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section)
        {
            // The open event is logged before the view model is resolved, so it is recorded even
            // if resolving or showing the dialog then throws; New is the open source for this
            // main-window path.
            structuredLogging
                .Create(ActionLogFieldValues.open, ObjectLogFieldValues.source_share_dialog, TriggerLogFieldValues.user_initiated)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .AddField("share_dialog_open_source", ShareDialogOpenSource.New)
                .Log();

            using (var viewModel = container.Get<ICoreShareDialogViewModel>())
            {
                // This path passes false where both editor paths pass true. Forget lets
                // initialization run without being awaited, so the dialog is shown without waiting
                // for it to finish.
                viewModel.InitializeShareDialogAsync(lorvinoDescriptor, false, section).Forget();
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public override ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection section)
        {
            // This is the same event as the other share paths, but the open source is Current
            // rather than New.
            structuredLogging
                .Create(ActionLogFieldValues.open, ObjectLogFieldValues.source_share_dialog, TriggerLogFieldValues.user_initiated)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .AddField("share_dialog_open_source", ShareDialogOpenSource.Current)
                .Log();

            using (var viewModel = container.Get<ICoreShareDialogViewModel>())
            {
                // The initialization task is neither awaited nor passed to Forget, so the
                // synchronous DisplayDialog call below starts while initialization may still be
                // running.
                viewModel.InitializeShareDialogAsync(lorvinoDescriptor, true, section);
                return this.DisplayDialog(viewModel);
            }
        }

        public override async Task<ShareDialogResult> ShowShareDialogInEditorAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section)
        {
            // This log matches the main-window one, including the New open source; only the flag
            // passed to initialization differs.
            structuredLogging
                .Create(ActionLogFieldValues.open, ObjectLogFieldValues.source_share_dialog, TriggerLogFieldValues.user_initiated)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .AddField("share_dialog_open_source", ShareDialogOpenSource.New)
                .Log();

            using (var viewModel = container.Get<ICoreShareDialogViewModel>())
            {
                viewModel.InitializeShareDialogAsync(lorvinoDescriptor, true, section).Forget();
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        /// <summary>
        /// showInLorvinoDialog is passed straight to the view model, which decides how the
        /// conflict is presented.
        /// </summary>
        public async Task<CoreConflictResolutionResult> ShowLorvinoSynchronizationConflictAsync(LorvinoDescriptor lorvinoDescriptor, Boolean showInLorvinoDialog)
        {
            // Unlike the other directly built view models, this one also takes the interval
            // formatter and the whole descriptor, and showInLorvinoDialog is passed through
            // unchanged.
            using (
                var viewModel = new CoreConflictResolutionViewModel(
                    this.GetNewLocalizedVMHelper(), i18n, customIntervalFormatter, lorvinoDescriptor, showInLorvinoDialog))
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public async Task<PezExportFailureDialogResult> ShowPezExportFailureAsync(ExportFileCreationError pezFileCreationError)
        {
            using (var viewModel = new PezExportFailureDialogViewModel(this.GetNewLocalizedVMHelper(), i18n, pezFileCreationError))
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public async Task<PezImportFailureDialogResult> ShowPezImportFailureAsync(PezFileImportError pezFileImportError)
        {
            using (var viewModel = new PezImportFailureDialogViewModel(this.GetNewLocalizedVMHelper(), i18n, pezFileImportError))
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public async Task<PezImportConflictDialogResult> ShowPezImportConflictAsync(Uri thumbnailUri)
        {
            using (var viewModel = new PezImportConflictDialogViewModel(
                this.GetNewLocalizedVMHelper(), i18n, thumbnailUri))
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public async Task<DialogResult> ShowTryingToOpenOrImportPezFileWithoutHavingLoggedIn()
        {
            using (
                var viewModel = new TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModel(
                    this.GetNewLocalizedVMHelper(), i18n))
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public async Task<DialogResult> ShowFeedbackDialogAsync()
        {
            // The feedback view model gets no initialization call, so it goes straight to display.
            using (var viewModel = container.Get<IFeedbackDialogViewModel>())
            {
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public async Task<PresentDialogResult> ShowPresentDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            using (var viewModel = container.Get<IPresentDialogViewModel>())
            {
                // The first flag is false here and true in the editor path; the second is fixed to
                // true here, while the editor path passes its fromShare argument.
                viewModel.InitializePresentDialog(lorvinoDescriptor, false, true).Forget();
                return await this.DisplayDialogAsync(viewModel);
            }
        }

        public PresentDialogResult ShowPresentDialogInEditor(LorvinoDescriptor lorvinoDescriptor, Boolean fromShare)
        {
            using (var viewModel = container.Get<IPresentDialogViewModel>())
            {
                // Initialization is started without being awaited, before the synchronous
                // DisplayDialog call; fromShare is passed through unchanged.
                viewModel.InitializePresentDialog(lorvinoDescriptor, true, fromShare);
                return this.DisplayDialog(viewModel);
            }
        }
    }
}
