/*
 * Splits the import of an unpacked pez folder into steps keyed by its root path.
 * LoadAndConvertLorvinoXml produces the conversion result that the descriptor update, the asset
 * renaming and FinalizeImport take as input. Other members save the xml, move the folder into the
 * lorvino store, and fetch the missing fonts and the YouTube thumbnails named in the xml.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces.IO
{
    [InheritedExport]
    public interface IPezStructureImporter
    {
        /// <summary>
        /// The conversion result must come from LoadAndConvertLorvinoXml on the same rootPath.
        /// </summary>
        Task FinalizeImport(string rootPath, ConvertFromPezCompatibleResult xmlConvertResult, LorvinoDescriptor lorvinoDescriptor, PezStructureImporterSettings settings);

        Task DownloadMissingFontsInBackground(string lorvinoXml);

        Task DownloadYoutubeThumbnailsAsync(string lorvinoXml, Lid lid);

        /// <summary>
        /// The returned flag reports whether the move into the store succeeded.
        /// </summary>
        bool MoveFolderToLorvinoStore(string rootPath, LorvinoDescriptor lorvinoDescriptor);

        Task<bool> SaveLorvinoXml(string rootPath, string lorvinoXmlContent, LorvinoDescriptor lorvinoDescriptor);

        ConvertFromPezCompatibleResult LoadAndConvertLorvinoXml(string rootPath);

        /// <summary>
        /// Takes the same conversion result and applies the given title. keepHashAndVersion
        /// controls whether the stored hash and version are kept.
        /// </summary>
        LorvinoDescriptor LoadAndUpdateLorvinoDescriptor(string rootPath, ConvertFromPezCompatibleResult xmlConvertResult, string title, bool keepHashAndVersion);

        void UpdateAssetsName(string rootPath, ConvertFromPezCompatibleResult xmlConvertResult);
    }
}
