/*
 * Checks that pressing accept ends the terms-of-use dialog accepted, and that reading the terms
 * opens the terms page through the navigator.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Desktop.ViewModels.Dialogs;
using Xunit;
using Lorvino.Desktop.Tests.Store;

namespace Lorvino.Desktop.Tests.SignIn
{
    public class TermsOfUseTests
    {
        [Fact]
        public async Task AcceptButton_EndsTheDialogAccepted()
        {
            // The displayer presses accept on the view model it is handed and returns its Result.
            // ShowDialogAsync has to pass that result back as true.
            var dialogDisplayer = StoreFake.Of<IDialogDisplayer>(fake => fake.Answer("DisplayDialogAsync", arguments =>
            {
                var viewModel = (CoreTermsOfUseViewModel)arguments[0];
                viewModel.AcceptButton();
                return Task.FromResult(viewModel.Result);
            }));

            Assert.True(await CreateTermsOfUse(dialogDisplayer, StoreFake.Of<IUriNavigator>()).ShowDialogAsync());
        }

        [Fact]
        public void ReadTermsOfUse_OpensTheTermsPage()
        {
            var uriNavigator = StoreFake.Of<IUriNavigator>();

            CreateTermsOfUse(StoreFake.Of<IDialogDisplayer>(), uriNavigator).ReadTermsOfUse();

            // Assert.Single requires the terms navigation to be the navigator's only call.
            Assert.Equal("TryNavigateToTermsOfUse", Assert.Single(StoreFake.Behind(uriNavigator).Calls).Key);
        }

        private static CoreTermsOfUseViewModel CreateTermsOfUse(IDialogDisplayer dialogDisplayer, IUriNavigator uriNavigator)
        {
            // The logging object's Create returns a further StoreFake entry, so log entries the
            // view model creates have an object to go to.
            return new CoreTermsOfUseViewModel(StoreFake.Of<IStructuredLogging>(fake => fake.Returns("Create", StoreFake.Of<IStructuredLogEntry>())), uriNavigator, dialogDisplayer, new I18n());
        }
    }
}
