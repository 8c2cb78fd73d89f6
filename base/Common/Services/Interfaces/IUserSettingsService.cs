using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Keeps settings documents with the signed-in user's online account, each under its own name.
    /// </summary>
    [InheritedExport]
    public interface IUserSettingsService
    {
        /// <summary>
        /// The JSON stored under the name, or null when the account has none.
        /// </summary>
        Task<string> GetUserSettingsAsync(string settingsName);

        /// <summary>
        /// Stores the JSON under the name; false when the server did not take it.
        /// </summary>
        Task<bool> SaveUserSettingsAsync(string settingsName, string userSettings);
    }
}
