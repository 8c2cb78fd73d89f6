using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The MIME type of a file by its extension.
    /// </summary>
    public static class MimeMappings
    {
        /// <summary>
        /// "application/octet-stream" for an unknown extension.
        /// </summary>
        public static string GetMimeType(string filePath)
        {
            return BaseCefResourceHandler.FindMimeType(filePath) ?? "application/octet-stream";
        }
    }
}
