using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models.Pdom;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Reads the content XML of a presentation into its document model.
    /// </summary>
    [InheritedExport]
    public interface IPdomServiceProvider
    {
        /// <summary>
        /// The model of the content, brought to the current schema; null when the XML cannot be read.
        /// </summary>
        Task<Pdom> ConvertAndParseXmlAsync(string lorvinoXml);

        /// <summary>
        /// The XML brought to the current schema; the result tells when it cannot be read.
        /// </summary>
        Task<ConvertedXmlResult> ConvertXmlAsync(string lorvinoXml);
    }
}
