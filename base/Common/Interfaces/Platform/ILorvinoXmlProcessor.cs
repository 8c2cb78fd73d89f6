using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Reads and rewrites the content XML of a presentation.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoXmlProcessor
    {
        /// <summary>
        /// Reads stored content: a big-endian 4-byte revision followed by the zlib-compressed XML.
        /// </summary>
        LorvinoXml ExtractCompressedLorvinoXmlWithExceptions(byte[] byteArrayContent);
    }
}
