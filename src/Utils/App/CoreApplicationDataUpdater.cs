/*
 * Refreshes downloadable resources at startup. Styles are fetched only in the authenticated step.
 * Fonts are fetched only while the startup-update preference is set, and that preference is
 * cleared once a font download succeeds.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreApplicationDataUpdater : ApplicationDataUpdater
    {
        private readonly IStyleUpdater styleUpdater;

        public CoreApplicationDataUpdater(IPreferencesDataStorage preferencesDataStorage, IFontUpdater fontUpdater, IStyleUpdater styleUpdater)
            : base(preferencesDataStorage, fontUpdater)
        {
            this.styleUpdater = styleUpdater;
        }

        public override async Task UpdateDataThatRequiresAuthenticationAsync()
        {
            // Only styles are refreshed here. Fonts are handled in UpdateDataAsync, which does not
            // depend on authentication.
            await styleUpdater.DownloadMissingStylesAsync();
        }

        public override async Task UpdateDataAsync()
        {
            // preferencesDataStorage and fontUpdater are fields inherited from the base class and
            // set by its constructor.
            if (preferencesDataStorage.IsUpdatingResourcesAtStartup)
            {
                var success = await fontUpdater.DownloadMissingFontsFromFontInformationAsync();

                // The flag is cleared and saved only on success, so a failed download leaves it
                // set and the download is tried again at the next startup.
                if (success)
                {
                    preferencesDataStorage.IsUpdatingResourcesAtStartup = false;
                    preferencesDataStorage.SaveUserPreferences();
                }
            }
        }
    }
}
