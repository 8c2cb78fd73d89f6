using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// Gives the strings whose wording depends on the app, together with the shared string table.
    /// </summary>
    [InheritedExport]
    public interface IAppDependentI18n
    {
        I18n I18n { get; }

        I18nString SyncedPrezisFilterName { get; }
    }
}
