/*
 * Supplies the text and button actions of the license-expiration dialog. When HasOnlyOtherLicense
 * is set, the button, title and description all switch to a mismatch message that points to
 * another application. Otherwise an expiry message is shown, and its title and body depend on
 * IsMigrationNeeded. HandleResult turns the user's choice into navigation through the URI
 * navigator.
 */
namespace Lorvino.Desktop.ViewModels.Dialogs
{
    using System.Windows;
    using Lorvino.Desktop.ViewModels.Interfaces;
    using JalleRio.Windows.Common;
    using JalleRio.Windows.Common.Interfaces;
    using JalleRio.Windows.Common.Utils;
    using JalleRio.Windows.Core.Interfaces;
    using JalleRio.Windows.Core.Interfaces.Localization;
    using JalleRio.Windows.Core.Interfaces.Platform;
    using JalleRio.Windows.Core.Models.Enums;
    using JalleRio.Windows.Core.ViewModels.Dialogs;
    using JalleRio.Windows.Desktop.Interfaces;

    public class CoreLicenseExpirationDialogViewModel
        : LicenseExpirationDialogViewModel, ICoreLicenseExpirationDialogViewModel
    {
        private readonly IUriNavigator uriNavigator;

        public CoreLicenseExpirationDialogViewModel(
            IDialogDisplayer dialogDisplayer,
            IUriNavigator uriNavigator,
            I18n i18n)
            : base(dialogDisplayer, i18n)
        {
            this.uriNavigator = uriNavigator;
        }

        /// <summary>
        /// An auto-property that raises no change notification of its own, so it should be set
        /// before the title and description are read.
        /// </summary>
        public bool IsMigrationNeeded { get; set; }

        public override string AppTitle => Application.Current.GetTitle();

        public override I18nString DefaultButtonText => this.HasOnlyOtherLicense
            ? this.i18n.LicenseMismatchGetTheRightApp
            : this.i18n.LicenseExpirationUpgrade;

        public override I18nString DialogTitle
        {
            get
            {
                if (this.HasOnlyOtherLicense)
                {
                    return this.i18n.LicenseMismatchOtherAppNeededTitle;
                }

                // When migration is needed, the migration-specific title is used; both variants
                // include the application title and the account email.
                return this.IsMigrationNeeded ?
                    this.i18n.LicenseExpirationTitleMigrationNeeded(this.AppTitle, this.Email) :
                    this.i18n.LicenseExpirationTitle(this.AppTitle, this.Email);
            }
        }

        public override I18nString Description
        {
            get
            {
                if (this.HasOnlyOtherLicense)
                {
                    return this.i18n.LicenseMismatchOtherAppNeededDescription(this.OtherApplicationName);
                }

                return this.IsMigrationNeeded ?
                       this.i18n.LicenseExpirationMultiLineMigrationNeeded :
                       this.i18n.LicenseExpirationMultiLine;
            }
        }

        /// <summary>
        /// A fixed name, inserted into the mismatch description.
        /// </summary>
        public override string OtherApplicationName => "JalleRio";

        public override void HandleResult(LicenseDialogUserAction licenseDialogUserAction)
        {
            // Default opens renewal or upgrade and ChangeLicenseTier opens the business app. Any
            // other action does nothing here.
            switch (licenseDialogUserAction)
            {
                case LicenseDialogUserAction.Default:
                    uriNavigator.TryNavigateToAccountRenewOrUpgrade(true);
                    break;

                case LicenseDialogUserAction.ChangeLicenseTier:
                    uriNavigator.TryNavigateToBusinessApp();
                    break;
            }
        }
    }
}
