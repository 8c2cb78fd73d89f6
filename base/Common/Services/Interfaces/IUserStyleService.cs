using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.UserStyles;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's calls for the user's own themes; each answers with the user's themes, or
    /// null when the server gave no answer.
    /// </summary>
    [InheritedExport]
    public interface IUserStyleService
    {
        Task<UserThemeList> DownloadUserStylesListAsync();

        /// <summary>
        /// Saves a theme from the editor's form; "theme_asset_content" holds its CSS in base64.
        /// </summary>
        Task<UserThemeList> CreateNewUserStyleAsync(IDictionary<string, string> formData);

        Task<UserThemeList> DeleteUserStyleAsync(string id);
    }
}
