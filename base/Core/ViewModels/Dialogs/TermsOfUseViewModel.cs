/*
 * Shows this dialog through the dialog displayer, waits for it to close, reduces its result to
 * accepted or not, logs that outcome and returns it. Result is cleared before each showing, so the
 * same instance can be shown again. The accept button and the close path both write Result, and
 * each one does so only while it is still null.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The dialog that asks the user to accept the terms of use, with the product's icon and a link to the terms.
    /// Closing it without accepting leaves the terms unaccepted.
    /// </summary>
    public abstract class TermsOfUseViewModel : ScreenBase, ITermsOfUseViewModel, IDialogViewModelBaseWithResult<TermsOfUseDialogResult>
    {
        private readonly IStructuredLogging structuredLogging;
        private readonly IUriNavigator uriNavigator;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly I18n i18n;

        protected TermsOfUseViewModel(IStructuredLogging structuredLogging, IUriNavigator uriNavigator, IDialogDisplayer dialogDisplayer, I18n i18n)
        {
            this.structuredLogging = structuredLogging;
            this.uriNavigator = uriNavigator;
            this.dialogDisplayer = dialogDisplayer;
            this.i18n = i18n;
        }

        /// <summary>
        /// The product's icon the dialog shows.
        /// </summary>
        public abstract Uri TermsOfUseDialogIconUri { get; }

        public I18nString DialogTitle => this.i18n.TermsOfUseTitle;

        public I18nString Description => this.i18n.TermsOfUseText;

        public I18nString ReadTermsOfUseText => this.i18n.TermsOfUseRead;

        public I18nString AcceptButtonText => this.i18n.TermsOfUseAccept;

        public TermsOfUseDialogResult Result { get; private set; }

        public async Task<bool> ShowDialogAsync()
        {
            // Without this reset, a result left from an earlier showing would block AcceptButton
            // and OnDeactivate.
            this.Result = null;
            var result = await this.dialogDisplayer.DisplayDialogAsync(this);
            // A null result from the displayer counts as not accepted.
            bool isAccepted = result != null && result.IsAccepted;

            // Each showing logs one entry: success when accepted, cancel otherwise.
            this.structuredLogging.Create(ActionLogFieldValues.Apply, ObjectLogFieldValues.Dialog, TriggerLogFieldValues.User)
                                  .WithField("dialog", "terms_of_use")
                                  .LogWithStatus(isAccepted ? StatusLogFieldValues.Success : StatusLogFieldValues.Cancel);

            return isAccepted;
        }

        public void ReadTermsOfUse()
        {
            // Opening the terms neither closes the dialog nor sets a result.
            this.uriNavigator.TryNavigateToTermsOfUse();
        }

        public void AcceptButton()
        {
            // The first outcome decides, so a second click while the dialog is closing is ignored.
            if (this.Result != null)
            {
                return;
            }

            this.Result = new TermsOfUseDialogResult(true);
            // The result is set before closing, so OnDeactivate finds it and does not overwrite it
            // with false.
            TryClose(true);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// A dialog closed without accepting ends unaccepted.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            // The base handling runs first, then the missing result is filled in.
            base.OnDeactivate(close);

            // When close is false the dialog was only deactivated, so Result stays null until it
            // is actually closed.
            if (close && this.Result == null)
            {
                this.Result = new TermsOfUseDialogResult(false);
            }
        }
    }
}
