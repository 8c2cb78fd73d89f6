using System;
using System.Buffers.Binary;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Reads presentation content stored as a revision number followed by zlib-compressed XML.
    /// </summary>
    public abstract class LorvinoXmlProcessor : ILorvinoXmlProcessor
    {
        private const int RevisionLength = 4;

        private readonly ICompressionLibrary compressionLibrary;

        protected LorvinoXmlProcessor(ICompressionLibrary compressionLibrary, IMediaManager mediaManager, IHashProvider hashProvider)
        {
            this.compressionLibrary = compressionLibrary;
        }

        /// <summary>
        /// Returns null for missing or empty content; content too short to hold a revision, data
        /// that is not zlib, or an empty XML throws. The result carries no hash.
        /// </summary>
        public virtual LorvinoXml ExtractCompressedLorvinoXmlWithExceptions(byte[] byteArrayContent)
        {
            if (byteArrayContent == null || byteArrayContent.Length == 0)
            {
                return null;
            }

            if (byteArrayContent.Length <= RevisionLength)
            {
                throw new ArgumentException("Content is too short to hold a revision and XML");
            }

            var revision = BinaryPrimitives.ReadUInt32BigEndian(new ReadOnlySpan<byte>(byteArrayContent, 0, RevisionLength));

            var compressedXml = new byte[byteArrayContent.Length - RevisionLength];
            Buffer.BlockCopy(byteArrayContent, RevisionLength, compressedXml, 0, compressedXml.Length);

            var xml = compressionLibrary.DecompressWithZlib(compressedXml);
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("Xml is null or empty");
            }

            return new LorvinoXml(xml, revision, null);
        }
    }
}
