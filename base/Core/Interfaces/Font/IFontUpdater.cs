using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Font;

namespace JalleRio.Windows.Core.Interfaces.Font
{
    /// <summary>
    /// Downloads the fonts that are not on this machine yet.
    /// </summary>
    [InheritedExport]
    public interface IFontUpdater
    {
        /// <summary>
        /// Succeeds when every named font file is on this machine afterwards.
        /// </summary>
        Task<FontUpdateResult> DownloadMissingFontsAsync(IEnumerable<string> fontFileNames, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Downloads every font the font service offers that is missing; true when all are here afterwards.
        /// </summary>
        Task<bool> DownloadMissingFontsFromFontInformationAsync();
    }
}
