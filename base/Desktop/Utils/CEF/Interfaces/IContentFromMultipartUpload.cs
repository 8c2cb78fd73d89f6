using System.ComponentModel.Composition;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Reads the file sent in a multipart form body.
    /// </summary>
    [InheritedExport]
    public interface IContentFromMultipartUpload
    {
        /// <summary>
        /// The content of the body's file part; null when it has none.
        /// </summary>
        byte[] Get(CefPostData postData);
    }
}
