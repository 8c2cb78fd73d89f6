using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's calls on the content of presentations.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoXmlService
    {
        Task<OnlineLorvinoXmlHashResult> GetOnlineLorvinoXmlHashAsync(Oid oid);

        Task<ServiceRequestResult<OnlineLorvinoXmlVersionResult>> GetOnlineLorvinoXmlVersionAsync(Oid oid);

        /// <summary>
        /// The online content with its revision and hash.
        /// </summary>
        Task<ServiceRequestResult<LorvinoXml>> GetLorvinoXmlAsync(Oid oid);

        /// <summary>
        /// Stores the zlib-compressed, base64 content as the next version; without a hash the service reads
        /// the one in the content.
        /// </summary>
        Task<ServiceRequestResult<XmlUploadResult>> UploadLorvinoXmlAsync(Oid oid, string lorvinoXmlBase64, string hash = null);
    }
}
