// Stand-in for the online service's image searches (IImageSearchService): the images of the folder "images" in its folder whose names hold the query.
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ImageSearch;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using Newtonsoft.Json;

namespace OnlineService
{
    /// <summary>
    /// An image matches when its file name holds the query, ignoring case; it is found by its file URI. Each search
    /// answers in the shape the editor page reads from that search.
    /// </summary>
    public class ImageSearchService : IImageSearchService
    {
        public const string ImagesFolderName = "images";

        private readonly string root;

        public ImageSearchService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        /// <summary>
        /// The body is a form with the query as "q".
        /// </summary>
        public Task<ServiceRequestResult<LorvinoImageSearchResult>> LorvinoSearch(byte[] content)
        {
            string[] images = this.Find(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(content))["q"]);
            return Answer<LorvinoImageSearchResult>(new
            {
                items = images.ToDictionary(image => Path.GetFileName(image), image => new { url = image, thumbnailUrl = image })
            });
        }

        public Task<ServiceRequestResult<GoogleImageSearchResult>> GoogleSearch(string url)
        {
            string[] images = this.Find(QueryOf(url, "q"));
            return Answer<GoogleImageSearchResult>(new
            {
                responseData = new
                {
                    results = images.Select(image => new { url = Uri.EscapeDataString(image), unescapedUrl = image, tbUrl = Uri.EscapeDataString(image), title = Path.GetFileName(image) }),
                    cursor = new { estimatedResultCount = images.Length }
                },
                responseStatus = 200
            });
        }

        /// <summary>
        /// The query is the "Query" parameter, in single quotes.
        /// </summary>
        public Task<ServiceRequestResult<BingImageSearchResult>> BingSearch(string url)
        {
            string[] images = this.Find((QueryOf(url, "Query") ?? string.Empty).Trim('\''));
            return Answer<BingImageSearchResult>(new
            {
                d = new
                {
                    results = new[]
                    {
                        new { Image = images.Select(image => new { MediaUrl = Uri.EscapeDataString(image), Title = Path.GetFileName(image), Thumbnail = new { MediaUrl = Uri.EscapeDataString(image) } }) }
                    }
                }
            });
        }

        /// <summary>
        /// The query is the "text" parameter.
        /// </summary>
        public Task<string> FlickrSearch(string url)
        {
            string[] images = this.Find(QueryOf(url, "text"));
            var photos = images.Select(image => string.Format(
                "<photo id=\"{0}\" title=\"{0}\" url_s=\"{1}\" url_o=\"{1}\" />", SecurityElement.Escape(Path.GetFileName(image)), SecurityElement.Escape(image)));
            return Task.FromResult(string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\" ?><rsp stat=\"ok\"><photos page=\"1\" pages=\"1\" total=\"{0}\">{1}</photos></rsp>", images.Length, string.Concat(photos)));
        }

        private string[] Find(string query)
        {
            string folder = Path.Combine(this.root, ImagesFolderName);
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }

            return Directory.GetFiles(folder)
                .Where(image => Path.GetFileNameWithoutExtension(image).IndexOf(query ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(image => image, StringComparer.Ordinal)
                .Select(image => new Uri(image).AbsoluteUri)
                .ToArray();
        }

        private static string QueryOf(string url, string key)
        {
            int queryStart = url.IndexOf('?');
            return queryStart < 0 ? null : HttpUtility.ParseQueryString(url.Substring(queryStart + 1))[key];
        }

        private static Task<ServiceRequestResult<T>> Answer<T>(object page)
        {
            string json = JsonConvert.SerializeObject(page);
            return Task.FromResult(new ServiceRequestResult<T> { Content = JsonConvert.DeserializeObject<T>(json), ContentAsString = json });
        }
    }
}
