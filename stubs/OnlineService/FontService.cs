// Stand-in for the online service's font list (IFontService): the font files in its folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;

namespace OnlineService
{
    /// <summary>
    /// The fonts offered are the files in static.lorvino.com/fonts, each at its URL there (see OnlineServiceFolder.PathOf).
    /// </summary>
    public class FontService : IFontService
    {
        public const string FontsUrl = "https://static.lorvino.com/fonts/";

        private readonly string root;

        public FontService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<IList<FontInformation>> DownloadFontInformationAsync()
        {
            var folder = OnlineServiceFolder.PathOf(this.root, FontsUrl);
            IList<FontInformation> fonts = Directory.Exists(folder)
                ? Directory.GetFiles(folder).Select(Path.GetFileName).Select(name => new FontInformation { FileName = name, Url = FontsUrl + name }).ToList()
                : new List<FontInformation>();

            return Task.FromResult(fonts);
        }
    }
}
