/*
 * Extends the lorvino xml processor with operations on xml content. It builds xml from base64 with
 * a revision, produces revision bytes, hashes content, collects and updates media, normalizes
 * URLs, derives a logo entity from CSS, and converts to and from the pez-compatible form.
 */
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    public interface ICoreLorvinoXmlProcessor : ILorvinoXmlProcessor
    {
        LorvinoXml CreateLorvinoXml(string lorvinoXmlAsBase64, uint revision);

        byte[] CreateZuiLorvinoWithRevisionBytes(string lorvinoXmlContent, uint revision);

        string GetLorvinoXmlHash(string lorvinoXmlContent);

        UploadMediaEntity[] CollectMediaObjects(string lorvinoXmlContent);

        /// <summary>
        /// Media entries are updated using a dictionary keyed by URL, such as the one returned by
        /// the FLV converter, and the rewritten xml is returned.
        /// </summary>
        string UpdateMediaProperties(string lorvinoXmlContent, System.Collections.Generic.IDictionary<string, UploadMediaEntity> updatedMediaEntitiesByUrl);

        string NormalizeUrlsIfNeeded(string lorvinoXmlContent);

        MediaEntity CreateLogoEntity(string cssContent);

        ConvertToPezCompatibleResult ConvertToPezCompatibleXml(string lorvinoXmlContent);

        ConvertFromPezCompatibleResult ConvertFromPezCompatibleXml(string lorvinoXmlContent);

        string UpdateLorvinoXmlWithNewHash(LorvinoDescriptor lorvinoDescriptor, string lorvinoXmlContent);
    }
}
