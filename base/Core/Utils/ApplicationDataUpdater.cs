using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Brings the downloaded data up to date at start, and once a user is signed in.
    /// </summary>
    public abstract class ApplicationDataUpdater : IApplicationDataUpdater
    {
        protected readonly IPreferencesDataStorage preferencesDataStorage;
        protected readonly IFontUpdater fontUpdater;

        protected ApplicationDataUpdater(IPreferencesDataStorage preferencesDataStorage, IFontUpdater fontUpdater)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.fontUpdater = fontUpdater;
        }

        public abstract Task UpdateDataAsync();

        public abstract Task UpdateDataThatRequiresAuthenticationAsync();
    }
}
