using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers a request with the first of the ordered loaders that takes it, or as not found when none
    /// does. One instance answers one request; clones share the loaders and the dispose event, which
    /// counts the owner's hold and the requests being answered, so the loaders are disposed only once
    /// disposal was asked for and the last request is answered.
    /// </summary>
    public abstract class BaseCefResourceHandler : CefResourceHandler, IDisposable
    {
        private static readonly Dictionary<string, string> MimeTypesByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" },
            { ".htm", "text/html" },
            { ".js", "application/javascript" },
            { ".css", "text/css" },
            { ".json", "application/json" },
            { ".xml", "text/xml" },
            { ".txt", "text/plain" },
            { ".swf", "application/x-shockwave-flash" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" },
            { ".ttf", "font/ttf" },
            { ".woff", "font/woff" },
            { ".mp3", "audio/mpeg" },
            { ".mp4", "video/mp4" },
            { ".flv", "video/x-flv" }
        };

        private CefRequestResponse response;
        private string requestUrl;
        private string requestOrigin;
        private int readOffset;
        private bool disposeRequested;
        private bool isDisposed;

        protected BaseCefResourceHandler()
        {
            this.DisposeEvent = new CountdownEvent(1);
        }

        protected abstract IResourceHandler[] OrderedResourceHandlers { get; }

        /// <summary>
        /// Shared with the clones: set once disposal is asked for and no request is being answered.
        /// </summary>
        protected CountdownEvent DisposeEvent { get; set; }

        /// <summary>
        /// Whether a request of this handler or its clones is being answered.
        /// </summary>
        protected bool IsProcessing
        {
            get { return this.DisposeEvent.CurrentCount > (this.disposeRequested ? 0 : 1); }
        }

        /// <summary>
        /// Releases the owner's hold: the handler is disposed now, or when the last request being
        /// answered is answered. Later requests are dropped.
        /// </summary>
        protected void SignalDisposeRequested()
        {
            if (this.disposeRequested)
            {
                return;
            }

            this.disposeRequested = true;
            this.ReleaseDisposeEvent();
        }

        /// <summary>
        /// Disposes the loaders that are disposable.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;
            foreach (IDisposable disposable in this.OrderedResourceHandlers.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            if (!this.DisposeEvent.TryAddCount())
            {
                return false;
            }

            this.requestUrl = request.Url;
            this.requestOrigin = request.GetHeaderMap()["Origin"];
            this.response = null;
            this.readOffset = 0;

            Task<CefRequestResponse> responseTask = this.StartProcessing(request);
            if (responseTask.IsCompleted && !ContinuesWithCallback(responseTask))
            {
                this.Complete(responseTask, callback);
                return true;
            }

            responseTask.ContinueWith(task => this.Complete(task, callback), TaskScheduler.Default);
            return true;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            redirectUrl = null;
            CefRequestResponse answer = this.response;
            HttpStatusCode statusCode = answer == null ? HttpStatusCode.NotFound : answer.Details.StatusCode;

            response.Status = (int)statusCode;
            response.StatusText = GetReasonPhrase(statusCode);
            response.MimeType = answer == null ? "text/plain" : answer.Details.MimeType ?? FindMimeType(this.requestUrl) ?? "text/html";

            var headers = new NameValueCollection();
            headers["Access-Control-Allow-Origin"] = string.IsNullOrEmpty(this.requestOrigin) ? "*" : this.requestOrigin;
            headers["Cache-Control"] = "no-cache";
            response.SetHeaderMap(headers);

            responseLength = answer == null ? 0 : answer.Data.Length;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            byte[] data = this.response == null ? null : this.response.Data;
            if (data == null || this.readOffset >= data.Length)
            {
                bytesRead = 0;
                return false;
            }

            bytesRead = Math.Min(bytesToRead, data.Length - this.readOffset);
            response.Write(data, this.readOffset, bytesRead);
            this.readOffset += bytesRead;
            return true;
        }

        protected override void Cancel()
        {
            this.response = null;
        }

        /// <summary>
        /// A loader that fails answers with status 500; one that gives no task or no response, as not found.
        /// </summary>
        private Task<CefRequestResponse> StartProcessing(CefRequest request)
        {
            try
            {
                IResourceHandler resourceHandler = this.OrderedResourceHandlers.FirstOrDefault(handler => handler.IsProcessingRequest(request));
                Task<CefRequestResponse> responseTask = resourceHandler == null ? null : resourceHandler.ProcessRequestAsync(request);
                return responseTask ?? Task.FromResult<CefRequestResponse>(null);
            }
            catch (Exception exception)
            {
                return Task.FromException<CefRequestResponse>(exception);
            }
        }

        private void Complete(Task<CefRequestResponse> responseTask, CefCallback callback)
        {
            this.response = responseTask.Status == TaskStatus.RanToCompletion
                ? responseTask.Result
                : new CefRequestResponse(new byte[0], new CefRequestResponseDetails { StatusCode = HttpStatusCode.InternalServerError });

            callback.Continue();
            this.ReleaseDisposeEvent();
        }

        private void ReleaseDisposeEvent()
        {
            if (this.DisposeEvent.Signal())
            {
                this.Dispose();
            }
        }

        private static bool ContinuesWithCallback(Task<CefRequestResponse> responseTask)
        {
            return responseTask.Status != TaskStatus.RanToCompletion
                || responseTask.Result == null
                || responseTask.Result.Details.ContinueWithCallback;
        }

        /// <summary>
        /// The MIME type for the extension of a URL's path or of a file name; null when unknown.
        /// </summary>
        internal static string FindMimeType(string urlOrFileName)
        {
            string path = urlOrFileName ?? string.Empty;
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                path = uri.AbsolutePath;
            }

            string mimeType;
            return MimeTypesByExtension.TryGetValue(Path.GetExtension(path), out mimeType) ? mimeType : null;
        }

        private static string GetReasonPhrase(HttpStatusCode statusCode)
        {
            using (var message = new HttpResponseMessage(statusCode))
            {
                return message.ReasonPhrase;
            }
        }
    }
}
