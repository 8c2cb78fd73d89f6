namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// A loader's answer to a request: the body and how to send it.
    /// </summary>
    public class CefRequestResponse
    {
        public CefRequestResponse(byte[] data)
            : this(data, new CefRequestResponseDetails())
        {
        }

        public CefRequestResponse(byte[] data, CefRequestResponseDetails details)
        {
            this.Data = data ?? new byte[0];
            this.Details = details ?? new CefRequestResponseDetails();
        }

        public byte[] Data { get; private set; }

        public CefRequestResponseDetails Details { get; private set; }
    }
}
