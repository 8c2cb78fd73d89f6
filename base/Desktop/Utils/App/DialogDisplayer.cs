using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Shows each dialog as a modal window through Caliburn's window manager, on the UI thread, and gives the
    /// result its view model ended with.
    /// </summary>
    public abstract class DialogDisplayer : IDialogDisplayer, IDisposable
    {
        private readonly IDependencyContainer container;
        private readonly IFluentMessageBoxFactory fluentMessageBoxFactory;
        private readonly I18n i18n;

        /// <summary>
        /// The strings and the culture are taken for the products' displayers, which build their dialogs with them.
        /// </summary>
        protected DialogDisplayer(I18n i18n, ILocalizationManager localizationManager, IDependencyContainer container, IFluentMessageBoxFactory fluentMessageBoxFactory)
        {
            this.container = container;
            this.fluentMessageBoxFactory = fluentMessageBoxFactory;
            this.i18n = i18n;
        }

        public abstract Task<ExportPresentationDialogResult> ShowExportPresentationDialogAsync(LorvinoDescriptor lorvinoDescriptor);

        public abstract Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        public abstract ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        public abstract Task<ShareDialogResult> ShowShareDialogInEditorAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        public IFluentMessageBox ShowMessageBoxAsync(I18nString message, I18nString title)
        {
            return this.fluentMessageBoxFactory.Create(this, GetNewLocalizedVMHelper(), message, title);
        }

        /// <summary>
        /// Does not wait for the message to be closed.
        /// </summary>
        public void ShowInsertMediaWithConversionOfflineErrorMessage(Lid lid)
        {
            IFluentMessageBox messageBox = this.ShowMessageBoxAsync(this.i18n.InsertMediaWithConversionOfflineErrorText, this.i18n.InsertMediaWithConversionOfflineErrorTitle)
                .WithParent(WindowId.CreateLorvinoWindowId(lid))
                .WithWarningImage()
                .WithOkButton(this.i18n);
            Task.Run(async () => await messageBox).Forget();
        }

        /// <summary>
        /// Queues the dialog on the UI thread and completes when it has closed.
        /// </summary>
        public Task<TResult> DisplayDialogAsync<TResult>(IDialogViewModelBaseWithResult<TResult> dialogViewModel) where TResult : DialogResult
        {
            var closed = new TaskCompletionSource<TResult>();
            Execute.BeginOnUIThread(() =>
            {
                try
                {
                    closed.SetResult(DisplayDialog(dialogViewModel));
                }
                catch (Exception exception)
                {
                    closed.SetException(exception);
                }
            });

            return closed.Task;
        }

        /// <summary>
        /// Shows the dialog and returns once it has closed.
        /// </summary>
        public TResult DisplayDialog<TResult>(IDialogViewModelBaseWithResult<TResult> dialogViewModel) where TResult : DialogResult
        {
            Execute.OnUIThread(() => this.container.Get<IWindowManager>().ShowDialog(dialogViewModel));
            return dialogViewModel.Result;
        }

        public ILocalizableViewModelHelper GetNewLocalizedVMHelper()
        {
            return new LocalizableViewModelHelper();
        }

        /// <summary>
        /// The displayer holds nothing to release; products' displayers that do override this.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
