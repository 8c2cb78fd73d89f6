using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's built-in styles of a language; null when the server gave no answer.
    /// </summary>
    [InheritedExport]
    public interface IStyleService
    {
        Task<string> DownloadStyleListJson(CultureInfo culture, CancellationToken cancellationToken);

        Task<string> DownloadStyleCss(CultureInfo culture, int styleId, CancellationToken cancellationToken);
    }
}
