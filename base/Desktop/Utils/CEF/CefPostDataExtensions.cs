using JalleRio.Windows.Desktop.Utils.CEF.Wrappers;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// Reads the body of a request.
    /// </summary>
    public static class CefPostDataExtensions
    {
        /// <summary>
        /// The bytes of the body; null when there is no body.
        /// </summary>
        public static byte[] GetPostDataContent(this CefPostData postData)
        {
            return new CefPostDataWrapper(postData).GetContent();
        }
    }
}
