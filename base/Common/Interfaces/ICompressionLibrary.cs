using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Compresses text with zlib, as the editor and the server exchange it, and makes and opens zip archives.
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

        /// <summary>
        /// A new, empty archive; with folder entries it also holds an entry for each folder of its files.
        /// </summary>
        IZipFile CreateZipFile(bool withFolderEntries);

        IZipFile OpenZipFile(string zipFilePath);
    }
}
