/*
 * Builds a message box step by step and shows it when the builder itself is awaited. Each With
 * method sets properties on one message box view model and returns the same builder, so calls
 * chain. Awaiting shows that view model through the dialog displayer and reduces the user's action
 * to whether the default button was chosen. Every await shows the dialog anew, since the awaiter
 * starts a fresh display each time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.ViewModels.Dialogs;

namespace JalleRio.Windows.Desktop.Dialogs.Components
{
    /// <summary>
    /// Sets up a message box view model and shows it through the dialog displayer when awaited; the OK button
    /// is its default button, the cancel button its fallback button.
    /// </summary>
    public class FluentMessageBox : IFluentMessageBox
    {
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly MessageBoxViewModel viewModel;

        public FluentMessageBox(IDialogDisplayer dialogDisplayer, MessageBoxViewModel viewModel)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Sets the window the dialog is placed over.
        /// </summary>
        public IFluentMessageBox WithParent(WindowId parentWindowId)
        {
            this.viewModel.ShowOver(parentWindowId);
            return this;
        }

        public IFluentMessageBox WithImage(MessageBoxImage image)
        {
            this.viewModel.LargeImage = image.Source;
            return this;
        }

        public IFluentMessageBox WithImage(Uri source, double width, double height)
        {
            // Wraps the source and size in a MessageBoxImage and sets it through the other
            // overload.
            return this.WithImage(new MessageBoxImage(source, width, height));
        }

        public IFluentMessageBox WithWarningImage()
        {
            this.viewModel.LargeImage = CommonResources.DialogWarningIcon;
            return this;
        }

        /// <summary>
        /// The default button gets the localized OK text.
        /// </summary>
        public IFluentMessageBox WithOkButton(I18n i18n, bool preventCollapsing = false)
        {
            this.viewModel.IsDefaultButtonAvailable = true;
            this.viewModel.DefaultButtonText = i18n.OK;
            return this;
        }

        public IFluentMessageBox WithDefaultButton(I18nString text)
        {
            this.viewModel.IsDefaultButtonAvailable = true;
            this.viewModel.DefaultButtonText = text;
            return this;
        }

        public IFluentMessageBox WithCancelButton(I18nString text)
        {
            this.viewModel.IsFallbackButtonAvailable = true;
            this.viewModel.FallbackButtonText = text;
            return this;
        }

        /// <summary>
        /// Makes the builder awaitable, so `await box` shows the dialog and returns its result.
        /// </summary>
        public TaskAwaiter<MessageBoxResult> GetAwaiter()
        {
            return ShowAsync().GetAwaiter();
        }

        private async Task<MessageBoxResult> ShowAsync()
        {
            var result = await this.dialogDisplayer.DisplayDialogAsync(this.viewModel);
            // Any action other than the default button, such as the fallback button, comes back as
            // DefaultNotSelected.
            return result.Action == CommonUserAction.DefaultButton ? MessageBoxResult.DefaultSelected : MessageBoxResult.DefaultNotSelected;
        }
    }
}
