// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xilium.CefGlue
{
    /// <summary>
    /// Answers one request in place of the network. The engine calls ProcessRequest, waits for the
    /// callback, reads the headers with GetResponseHeaders and then the body with ReadResponse.
    /// </summary>
    public abstract class CefResourceHandler
    {
        private const int ReadBlockSize = 64 * 1024;

        /// <summary>
        /// Return true and call callback.Continue() once the headers are known; return false to drop
        /// the request at once.
        /// </summary>
        protected abstract bool ProcessRequest(CefRequest request, CefCallback callback);

        /// <summary>
        /// Fill in the status, MIME type and headers; responseLength is the body length, or -1 when
        /// unknown. A redirectUrl other than null sends the page there instead.
        /// </summary>
        protected abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        /// <summary>
        /// Write up to bytesToRead bytes of the body and return true, or return false when the body is
        /// complete. Returning true with no bytes written means more data comes later, signalled
        /// through the callback.
        /// </summary>
        protected abstract bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback);

        /// <summary>
        /// The request was dropped before it completed.
        /// </summary>
        protected abstract void Cancel();

        /// <summary>
        /// The engine's side of one request, run in managed code by the stand-in: fills in the response
        /// through the handler's hooks and returns the body. Returns null when the handler drops the
        /// request; the response then keeps status 0.
        /// </summary>
        public async Task<byte[]> LoadAsync(CefRequest request, CefResponse response)
        {
            if (!await this.WaitForCallbackAsync(callback => this.ProcessRequest(request, callback)))
            {
                this.Cancel();
                return null;
            }

            long responseLength;
            string redirectUrl;
            this.GetResponseHeaders(response, out responseLength, out redirectUrl);
            if (redirectUrl != null)
            {
                return new byte[0];
            }

            using (var body = new MemoryStream())
            {
                while (true)
                {
                    int bytesRead = 0;
                    bool more = false;
                    bool continued = await this.WaitForCallbackAsync(callback =>
                    {
                        more = this.ReadResponse(body, ReadBlockSize, out bytesRead, callback);
                        if (!more || bytesRead > 0)
                        {
                            callback.Continue();
                        }

                        return true;
                    });

                    if (!continued)
                    {
                        this.Cancel();
                        return null;
                    }

                    if (!more)
                    {
                        return body.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Runs a hook that is given a callback; true once the callback continues, false when the hook
        /// returns false.
        /// </summary>
        private Task<bool> WaitForCallbackAsync(Func<CefCallback, bool> hook)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var callback = new CefCallback(() => completion.TrySetResult(true));
            if (!hook(callback))
            {
                completion.TrySetResult(false);
            }

            return completion.Task;
        }
    }
}
