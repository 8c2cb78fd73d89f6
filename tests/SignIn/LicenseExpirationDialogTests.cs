/*
 * Checks the text and button actions of the licence expiration dialog for each account case, using
 * a subclass that fixes the application title. CreateDialog sets Email, HasOnlyOtherLicense and
 * IsMigrationNeeded on the view model. Each text test then compares the view model's observable
 * texts with strings built from the same I18n instance. The button tests depend on ShowDialogAsync
 * handing the view model to DisplayDialogAsync. There, PressingButton's answer presses a button on
 * that view model and returns its Result. The navigator's recorded calls then show which page the
 * button opened.
 */
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Desktop.ViewModels.Dialogs;
using Xunit;
using Lorvino.Desktop.Tests.Store;

namespace Lorvino.Desktop.Tests.SignIn
{
    public class LicenseExpirationDialogTests
    {
        /// <summary>
        /// The same Email goes into the dialog and into the expected titles, so a title check only
        /// passes if the view model formats its title with the Email it was given.
        /// </summary>
        private const string Email = "ada@example.com";

        /// <summary>
        /// The dialog and the expected strings use one localization object, so the comparisons do
        /// not depend on which strings it holds.
        /// </summary>
        private readonly I18n i18n = new I18n();

        [Fact]
        public void ExpiredAccount_TellsTheLicenceHasExpiredAndOffersTheUpgrade()
        {
            // With neither flag set, the dialog shows the plain expiration case. The displayer and
            // navigator given here take no part in these checks.
            var dialog = CreateDialog(StoreFake.Of<IDialogDisplayer>(), StoreFake.Of<IUriNavigator>(), hasOnlyOtherLicense: false, isMigrationNeeded: false);

            // The expected title is formatted from the subclass's Title and the email, so this
            // checks that the view model passes both AppTitle and Email into
            // LicenseExpirationTitle.
            Assert.Equal(this.i18n.LicenseExpirationTitle(TestLicenseExpirationDialogViewModel.Title, Email).Value, dialog.DialogTitle.Value);
            Assert.Equal(this.i18n.LicenseExpirationMultiLine.Value, dialog.Description.Value);
            Assert.Equal(this.i18n.LicenseExpirationUpgrade.Value, dialog.DefaultButtonText.Value);
            // Only the plain expiration case checks the change-tier button text.
            Assert.Equal(this.i18n.LicenseChangeTier.Value, dialog.ChangeLicenseTierButtonText.Value);
        }

        [Fact]
        public void MigrationNeededAccount_TellsThePresentationsNeedToBeMoved()
        {
            // Setting only isMigrationNeeded switches the title and description to their
            // MigrationNeeded variants, while the default button keeps the upgrade text.
            var dialog = CreateDialog(StoreFake.Of<IDialogDisplayer>(), StoreFake.Of<IUriNavigator>(), hasOnlyOtherLicense: false, isMigrationNeeded: true);

            Assert.Equal(this.i18n.LicenseExpirationTitleMigrationNeeded(TestLicenseExpirationDialogViewModel.Title, Email).Value, dialog.DialogTitle.Value);
            Assert.Equal(this.i18n.LicenseExpirationMultiLineMigrationNeeded.Value, dialog.Description.Value);
            Assert.Equal(this.i18n.LicenseExpirationUpgrade.Value, dialog.DefaultButtonText.Value);
        }

        [Fact]
        public void OtherAppOnlyAccount_SendsTheUserToTheRightApp()
        {
            // Both flags are true here, yet the expected texts are the mismatch ones, so
            // HasOnlyOtherLicense takes precedence over IsMigrationNeeded.
            var dialog = CreateDialog(StoreFake.Of<IDialogDisplayer>(), StoreFake.Of<IUriNavigator>(), hasOnlyOtherLicense: true, isMigrationNeeded: true);

            Assert.Equal(this.i18n.LicenseMismatchOtherAppNeededTitle.Value, dialog.DialogTitle.Value);
            // The expected description is built from the literal "JalleRio" rather than from
            // AppTitle, so the view model has to supply that name itself.
            Assert.Equal(this.i18n.LicenseMismatchOtherAppNeededDescription("JalleRio").Value, dialog.Description.Value);
            Assert.Equal(this.i18n.LicenseMismatchGetTheRightApp.Value, dialog.DefaultButtonText.Value);
        }

        [Fact]
        public async Task DefaultButton_OpensTheRenewOrUpgradePage()
        {
            var uriNavigator = StoreFake.Of<IUriNavigator>();
            // The positional false, false arguments select the plain expired case.
            var dialog = CreateDialog(PressingButton(viewModel => viewModel.DefaultButton()), uriNavigator, false, false);

            // The displayer's answer runs inside the call and returns a completed task, so the
            // button has been pressed by the time the assertion runs.
            await dialog.ShowDialogAsync();

            // CallsOf yields the argument array of each recorded call. Single requires exactly one
            // renew-or-upgrade navigation, whose only argument is true.
            Assert.Equal(new object[] { true }, StoreFake.Behind(uriNavigator).CallsOf("TryNavigateToAccountRenewOrUpgrade").Single());
        }

        [Fact]
        public async Task ChangeLicenseTierButton_OpensTheBusinessApp()
        {
            var uriNavigator = StoreFake.Of<IUriNavigator>();
            var dialog = CreateDialog(PressingButton(viewModel => viewModel.ChangeLicenseTierButton()), uriNavigator, false, false);

            await dialog.ShowDialogAsync();

            // Calls.Single requires the business-app navigation to be the navigator's only call,
            // so pressing this button must not also trigger the default navigation.
            Assert.Equal("TryNavigateToBusinessApp", StoreFake.Behind(uriNavigator).Calls.Single().Key);
        }

        /// <summary>
        /// A dialog displayer whose user presses the button as soon as the dialog shows.
        /// </summary>
        private static IDialogDisplayer PressingButton(System.Action<CoreLicenseExpirationDialogViewModel> press)
        {
            // The answer receives the arguments of the DisplayDialogAsync call. The first argument
            // is cast to the dialog view model, and the cast throws if ShowDialogAsync passes
            // anything else there.
            return StoreFake.Of<IDialogDisplayer>(fake => fake.Answer("DisplayDialogAsync", arguments =>
            {
                var viewModel = (CoreLicenseExpirationDialogViewModel)arguments[0];
                press(viewModel);
                // Result is read after the press, so it carries whatever the button set, and that
                // value becomes the outcome of ShowDialogAsync.
                return Task.FromResult(viewModel.Result);
            }));
        }

        /// <summary>
        /// The object initializer sets Email and the two flags after the base constructor has run.
        /// </summary>
        private TestLicenseExpirationDialogViewModel CreateDialog(IDialogDisplayer dialogDisplayer, IUriNavigator uriNavigator, bool hasOnlyOtherLicense, bool isMigrationNeeded)
        {
            return new TestLicenseExpirationDialogViewModel(dialogDisplayer, uriNavigator, this.i18n)
            {
                Email = Email,
                HasOnlyOtherLicense = hasOnlyOtherLicense,
                IsMigrationNeeded = isMigrationNeeded
            };
        }

        /// <summary>
        /// The program's dialog with the application's title given, as no WPF application runs here.
        /// </summary>
        public class TestLicenseExpirationDialogViewModel : CoreLicenseExpirationDialogViewModel
        {
            /// <summary>
            /// AppTitle returns this value, and the tests use the same value to format the expected
            /// titles.
            /// </summary>
            public const string Title = "Lorvino Classic";

            public TestLicenseExpirationDialogViewModel(IDialogDisplayer dialogDisplayer, IUriNavigator uriNavigator, I18n i18n)
                : base(dialogDisplayer, uriNavigator, i18n)
            {
            }

            public override string AppTitle => Title;
        }
    }
}
