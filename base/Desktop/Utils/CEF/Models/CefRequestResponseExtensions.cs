using System.Text;
using System.Threading.Tasks;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// Makes responses from text (sent as UTF-8) and bytes; null content gives a null response, which
    /// is answered as not found.
    /// </summary>
    public static class CefRequestResponseExtensions
    {
        public static CefRequestResponse ToResponse(this string content)
        {
            return content.ToResponse(new CefRequestResponseDetails());
        }

        public static CefRequestResponse ToResponse(this string content, CefRequestResponseDetails details)
        {
            return content == null ? null : new CefRequestResponse(Encoding.UTF8.GetBytes(content), details);
        }

        public static Task<CefRequestResponse> ToResponseTask(this string content, CefRequestResponseDetails details)
        {
            return Task.FromResult(content.ToResponse(details));
        }

        public static CefRequestResponse ToResponse(this byte[] content)
        {
            return content == null ? null : new CefRequestResponse(content);
        }
    }
}
