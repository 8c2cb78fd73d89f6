// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// One part of a request body: nothing, some bytes, or the name of a file whose content is sent.
    /// </summary>
    public sealed class CefPostDataElement
    {
        private byte[] bytes;
        private string fileName;

        private CefPostDataElement()
        {
            this.ElementType = CefPostDataElementType.Empty;
        }

        public CefPostDataElementType ElementType { get; private set; }

        public static CefPostDataElement Create()
        {
            return new CefPostDataElement();
        }

        public void SetToFile(string fileName)
        {
            this.bytes = null;
            this.fileName = fileName;
            this.ElementType = CefPostDataElementType.File;
        }

        /// <summary>
        /// The element keeps a copy of the bytes.
        /// </summary>
        public void SetToBytes(byte[] bytes)
        {
            this.bytes = bytes == null ? new byte[0] : (byte[])bytes.Clone();
            this.fileName = null;
            this.ElementType = CefPostDataElementType.Bytes;
        }

        /// <summary>
        /// The file name of a file element; null otherwise.
        /// </summary>
        public string GetFile()
        {
            return this.fileName;
        }

        /// <summary>
        /// A copy of the bytes of a bytes element; an empty array otherwise.
        /// </summary>
        public byte[] GetBytes()
        {
            return this.bytes == null ? new byte[0] : (byte[])this.bytes.Clone();
        }
    }
}
