using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Compresses text with zlib, as the editor and the server exchange it.
    /// </summary>
    [InheritedExport]
    public interface ICompressionLibrary
    {
        /// <summary>
        /// Compresses the UTF-8 bytes of the text into a zlib stream and returns it as base64.
        /// </summary>
        string CompressWithZlibAndConvertToBase64(string content);

        /// <summary>
        /// Decompresses a zlib stream and returns its UTF-8 text.
        /// </summary>
        string DecompressWithZlib(byte[] compressedData);
    }
}
