using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Wrappers;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// A loader of the editor's requests, with the presentation open in the editor and helpers to read
    /// requests and make plain responses.
    /// </summary>
    public abstract class BaseResourceLoader : IResourceHandler, IDisposable
    {
        protected LorvinoDescriptor LorvinoDescriptor { get; private set; }

        public abstract bool IsProcessingRequest(CefRequest request);

        public abstract Task<CefRequestResponse> ProcessRequestAsync(CefRequest request);

        /// <summary>
        /// No URL by default: what the editor asks for is answered locally.
        /// </summary>
        public virtual bool IsUrlValidForOnlineOperation(string url)
        {
            return false;
        }

        public virtual void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            this.LorvinoDescriptor = lorvinoDescriptor;
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// An empty body with status 200.
        /// </summary>
        protected CefRequestResponse GetEmptyResponse()
        {
            return new CefRequestResponse(new byte[0]);
        }

        protected Task<CefRequestResponse> GetEmptyResponseAsync()
        {
            return Task.FromResult(this.GetEmptyResponse());
        }

        protected CefRequestResponse GetEmptyJsonResponse()
        {
            return "{}".ToResponse(new CefRequestResponseDetails { MimeType = "application/json" });
        }

        protected CefRequestResponse GetEmptyJsonArrayResponse()
        {
            return "[]".ToResponse(new CefRequestResponseDetails { MimeType = "application/json" });
        }

        /// <summary>
        /// The bytes of the body; null when there is no body.
        /// </summary>
        protected byte[] GetPostDataContent(CefPostData postData)
        {
            return new CefPostDataWrapper(postData).GetContent();
        }

        /// <summary>
        /// The body read as UTF-8 text; null when there is no body.
        /// </summary>
        protected string GetPostDataContentAsString(CefPostData postData)
        {
            return new CefPostDataWrapper(postData).GetContentAsString();
        }

        /// <summary>
        /// The path of the file the body sends; null when it sends none.
        /// </summary>
        protected string GetFilePath(CefRequest request)
        {
            return request.PostData == null
                ? null
                : request.PostData.GetElements().Where(element => element.ElementType == CefPostDataElementType.File).Select(element => element.GetFile()).FirstOrDefault();
        }

        /// <summary>
        /// The fields of a URL-encoded form body, decoded; empty when there is no body. The indexer
        /// gives null for a missing field.
        /// </summary>
        protected NameValueCollection GetFormData(CefPostData postData)
        {
            string content = this.GetPostDataContentAsString(postData);
            return string.IsNullOrEmpty(content) ? new NameValueCollection() : HttpUtility.ParseQueryString(content);
        }

        /// <summary>
        /// The fields of a URL-encoded form body in a dictionary of their own, which may be changed.
        /// </summary>
        protected IDictionary<string, string> GetFormDataAsDictionary(CefPostData postData)
        {
            NameValueCollection formData = this.GetFormData(postData);
            return formData.AllKeys
                .Where(key => key != null)
                .ToDictionary(key => key, key => formData[key]);
        }

        /// <summary>
        /// The decoded value of a query string parameter of the URL; null when it is missing.
        /// </summary>
        protected string GetQueryStringValue(string url, string key)
        {
            if (url == null)
            {
                return null;
            }

            int queryStart = url.IndexOf('?');
            if (queryStart < 0)
            {
                return null;
            }

            string query = url.Substring(queryStart + 1);
            int fragmentStart = query.IndexOf('#');
            if (fragmentStart >= 0)
            {
                query = query.Substring(0, fragmentStart);
            }

            return HttpUtility.ParseQueryString(query)[key];
        }

        /// <summary>
        /// The field's value; null when it is missing.
        /// </summary>
        protected string GetValueOrDefault(NameValueCollection formData, string key)
        {
            return formData == null ? null : formData[key];
        }

        /// <summary>
        /// Runs the action on the UI thread; the task completes once it has run.
        /// </summary>
        protected Task ExecuteOnUIThreadAsync(System.Action action)
        {
            return Execute.OnUIThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }
    }
}
