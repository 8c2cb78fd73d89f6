// Stand-in for the online service's built-in styles (IStyleService), files in its folder.
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;

namespace OnlineService
{
    /// <summary>
    /// The styles of a language are in styles/(two-letter code): the list in styles.json and each style's CSS as
    /// (id).css. The files the list names (swf, logos) are fetched through the binary downloader.
    /// </summary>
    public class StyleService : IStyleService
    {
        private readonly string root;

        public StyleService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<string> DownloadStyleListJson(CultureInfo culture, CancellationToken cancellationToken)
        {
            return Task.FromResult(ReadFile(culture, "styles.json"));
        }

        public Task<string> DownloadStyleCss(CultureInfo culture, int styleId, CancellationToken cancellationToken)
        {
            return Task.FromResult(ReadFile(culture, styleId.ToString(CultureInfo.InvariantCulture) + ".css"));
        }

        private string ReadFile(CultureInfo culture, string fileName)
        {
            var path = Path.Combine(this.root, "styles", culture.TwoLetterISOLanguageName, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
