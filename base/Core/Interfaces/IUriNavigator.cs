using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Opens the product's web pages in the user's browser.
    /// </summary>
    [InheritedExport]
    public interface IUriNavigator
    {
        /// <summary>
        /// Opens the other app's dashboard; false when it could not be opened.
        /// </summary>
        bool TryNavigateToPitchDashboard();

        bool TryNavigateToCoreDashboard();

        /// <summary>
        /// Opens the account page where the licence is renewed or upgraded; isLicenseExpired tells the page that
        /// the licence has run out.
        /// </summary>
        bool TryNavigateToAccountRenewOrUpgrade(bool isLicenseExpired);

        /// <summary>
        /// Opens the page of the business app, for licences of that tier.
        /// </summary>
        bool TryNavigateToBusinessApp();

        bool TryNavigateToLorvinoForWindowsHelp();

        bool TryNavigateToLearnCenterForLorvino();

        bool TryNavigateToContactSupport();

        bool TryNavigateToRemotePresentHelpArticle();

        bool TryNavigateToTermsOfUse();
    }
}
