using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Zlib compression of UTF-8 text and zip archives through System.IO.Compression.
    /// </summary>
    public class CompressionLibrary : ICompressionLibrary
    {
        private const byte ZlibDeflateMethod = 0x08;

        public string CompressWithZlibAndConvertToBase64(string content)
        {
            using (var output = new MemoryStream())
            {
                using (var zlibStream = new ZLibStream(output, CompressionLevel.Optimal, true))
                {
                    var bytes = Encoding.UTF8.GetBytes(content);
                    zlibStream.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(output.ToArray());
            }
        }

        public string DecompressWithZlib(byte[] compressedData)
        {
            if (compressedData.Length == 0)
            {
                return string.Empty;
            }

            using (var input = new MemoryStream(compressedData))
            using (var decompressingStream = HasZlibHeader(compressedData) ? (Stream)new ZLibStream(input, CompressionMode.Decompress) : new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                decompressingStream.CopyTo(output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        public IZipFile CreateZipFile(bool withFolderEntries)
        {
            return new ZipArchiveFile(withFolderEntries);
        }

        public IZipFile OpenZipFile(string zipFilePath)
        {
            return new ZipArchiveFile(zipFilePath);
        }

        /// <summary>
        /// A zlib stream starts with a deflate method byte and a check byte that makes the first two
        /// bytes a multiple of 31; anything else is read as a raw deflate stream.
        /// </summary>
        private static bool HasZlibHeader(byte[] data)
        {
            return data.Length >= 2 && (data[0] & 0x0F) == ZlibDeflateMethod && ((data[0] << 8) | data[1]) % 31 == 0;
        }
    }
}
