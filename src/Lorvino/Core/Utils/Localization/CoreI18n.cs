/*
 * Wraps an I18n instance for the app-dependent localization interface. It exposes the instance
 * directly and maps the synced filter name to its SyncedPrezis string.
 */
using Lorvino.Desktop.Properties;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;

namespace Lorvino.Core.Utils.Localization
{
  public class CoreI18n : IAppDependentI18n
  {
    private readonly I18n i18n;

    public CoreI18n(I18n i18n)
    {
      this.i18n = i18n;
    }

    public I18n I18n => i18n;

    public I18nString SyncedPrezisFilterName => i18n.SyncedPrezis;
  }
}
