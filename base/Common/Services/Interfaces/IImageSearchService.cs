using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.ImageSearch;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The image searches of the editor: the product's own, and the Google, Bing and Flickr queries the page makes.
    /// </summary>
    [InheritedExport]
    public interface IImageSearchService
    {
        /// <summary>
        /// Searches with the page's request body.
        /// </summary>
        Task<ServiceRequestResult<LorvinoImageSearchResult>> LorvinoSearch(byte[] content);

        Task<ServiceRequestResult<GoogleImageSearchResult>> GoogleSearch(string url);

        Task<ServiceRequestResult<BingImageSearchResult>> BingSearch(string url);

        /// <summary>
        /// The Flickr answer (XML) to the query URL; null when there is none.
        /// </summary>
        Task<string> FlickrSearch(string url);
    }
}
