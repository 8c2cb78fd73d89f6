using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The dialog that tells a user signing in that the account's licence does not let this program run: its
    /// title, description and default button come from the product, a second button offers the business tier.
    /// The button pressed, or closing the dialog, is handed to HandleResult.
    /// </summary>
    public abstract class LicenseExpirationDialogViewModel : ScreenBase, ILicenseExpirationDialogViewModel, IDialogViewModelBaseWithResult<LicenseDialogResult>
    {
        protected readonly I18n i18n;

        private readonly IDialogDisplayer dialogDisplayer;
        private string email;
        private bool hasOnlyOtherLicense;

        protected LicenseExpirationDialogViewModel(IDialogDisplayer dialogDisplayer, I18n i18n)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.i18n = i18n;
        }

        public string Email
        {
            get { return this.email; }
            set
            {
                this.email = value;
                Refresh();
            }
        }

        public bool HasOnlyOtherLicense
        {
            get { return this.hasOnlyOtherLicense; }
            set
            {
                this.hasOnlyOtherLicense = value;
                Refresh();
            }
        }

        /// <summary>
        /// The name of this program, as the texts name it.
        /// </summary>
        public abstract string AppTitle { get; }

        /// <summary>
        /// The name of the other app, whose licence a user may hold instead.
        /// </summary>
        public abstract string OtherApplicationName { get; }

        public abstract I18nString DialogTitle { get; }

        public abstract I18nString Description { get; }

        public abstract I18nString DefaultButtonText { get; }

        public I18nString ChangeLicenseTierButtonText => this.i18n.LicenseChangeTier;

        public I18nString CloseButtonText => this.i18n.Close;

        public LicenseDialogResult Result { get; private set; }

        public async Task ShowDialogAsync()
        {
            this.Result = null;
            var result = await this.dialogDisplayer.DisplayDialogAsync(this);
            HandleResult(result?.UserAction ?? LicenseDialogUserAction.Close);
        }

        /// <summary>
        /// Does what the user chose in the dialog.
        /// </summary>
        public abstract void HandleResult(LicenseDialogUserAction licenseDialogUserAction);

        public void DefaultButton()
        {
            CloseWith(LicenseDialogUserAction.Default);
        }

        public void ChangeLicenseTierButton()
        {
            CloseWith(LicenseDialogUserAction.ChangeLicenseTier);
        }

        public void CloseButton()
        {
            CloseWith(LicenseDialogUserAction.Close);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// A dialog closed without a button ends as closed.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close && this.Result == null)
            {
                this.Result = new LicenseDialogResult(LicenseDialogUserAction.Close);
            }
        }

        private void CloseWith(LicenseDialogUserAction userAction)
        {
            // The first button decides.
            if (this.Result != null)
            {
                return;
            }

            this.Result = new LicenseDialogResult(userAction);
            TryClose(userAction != LicenseDialogUserAction.Close);
        }
    }
}
