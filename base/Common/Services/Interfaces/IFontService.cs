using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's list of the fonts it offers; null when the server gave no answer.
    /// </summary>
    [InheritedExport]
    public interface IFontService
    {
        Task<IList<FontInformation>> DownloadFontInformationAsync();
    }
}
