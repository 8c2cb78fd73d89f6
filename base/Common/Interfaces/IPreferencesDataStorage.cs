using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Keeps the user's account and preferences between runs.
    /// </summary>
    [InheritedExport]
    public interface IPreferencesDataStorage
    {
        /// <summary>
        /// Reads the account stored by an earlier run; null when none is stored.
        /// </summary>
        UserAccount InitializeUserAccount();

        /// <summary>
        /// The signed-in user's account; null while nobody is signed in.
        /// </summary>
        UserAccount UserAccount { get; set; }

        /// <summary>
        /// Whether the user has accepted the terms of use.
        /// </summary>
        bool IsTermsOfUseAccepted { get; set; }

        /// <summary>
        /// Whether the fonts are still to be brought up to date at start; true until that succeeds once.
        /// </summary>
        bool IsUpdatingResourcesAtStartup { get; set; }

        /// <summary>
        /// Saves the preferences that are kept until saved (IsUpdatingResourcesAtStartup).
        /// </summary>
        void SaveUserPreferences();

        /// <summary>
        /// Saves the account for the next run, or removes the saved one when no valid account is set.
        /// </summary>
        void SaveUserAccount();

        /// <summary>
        /// The licence of the account that decides what this program lets it do.
        /// </summary>
        LicenseInformation GetEffectiveLicenseInformation(UserAccount userAccount);
    }
}
