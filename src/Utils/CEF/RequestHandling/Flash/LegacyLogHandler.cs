/*
 * Intercepts POSTs to the legacy logger endpoint and reads their form fields. It resolves the
 * posted id to a stored descriptor's Oid and passes the parsed log entries to the log processor,
 * tagged with the subclass's Source. A fixed success JSON is returned whatever the outcome, so the
 * page always gets the same answer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.CEF.RequestHandling.Flash
{
    public abstract class LegacyLogHandler : BaseResourceLoader
    {
        private readonly global::Lorvino.Desktop.Interfaces.ILegacyLogProcessor legacyLogProcessor;
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;

        /// <summary>
        /// Each subclass supplies the source value that is passed with every batch of entries it
        /// forwards.
        /// </summary>
        protected abstract LegacySourceFieldValues Source { get; }

        public LegacyLogHandler(
            global::Lorvino.Desktop.Interfaces.ILegacyLogProcessor legacyLogProcessor,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter)
        {
            this.legacyLogProcessor = legacyLogProcessor;
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
        }

        protected global::Lorvino.Desktop.Interfaces.ILegacyLogProcessor LegacyLogProcessor => this.legacyLogProcessor;

        public override bool IsProcessingRequest(CefRequest request)
        {
            // The comparison ignores case, but the whole URL must match. A query string or a
            // missing trailing slash makes the request fall through to other loaders.
            return string.Equals(request.Url, "https://hslogger-app.slides.example/log/", StringComparison.OrdinalIgnoreCase);
        }

        public override Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            // A request with no post data skips all processing but still gets the success response
            // below.
            if (request.PostData.Count > 0)
            {
                var postData = GetFormData(request.PostData);
                var lid = Lid.Create(postData["lorvino_id"]);
                var messageData = postData["data"];
                // If no descriptor is found for the lid, the null-conditional access leaves the
                // Oid null.
                var lorvinoOid = lorvinoDescriptorFilter.GetLorvinoDescriptorByLid(lid)?.Oid;

                // Log entries are processed only when the lookup gave a valid Oid and the data
                // field is not empty. Otherwise the data is dropped without any error being
                // reported.
                if (lorvinoOid.IsValid() && !string.IsNullOrEmpty(messageData))
                {
                    var logMessages = legacyLogProcessor.GetLogEntries(messageData);

                    if (logMessages != null)
                    {
                        this.ProcessLegacyLogEntries(lorvinoOid, logMessages);
                    }
                }
            }

            var cefRequestResponseDetails = new CefRequestResponseDetails
            {
                ContinueWithCallback = false
            };

            // The body is the same whether or not anything was logged.
            return "{\"success\":true}".ToResponseTask(cefRequestResponseDetails);
        }

        /// <summary>
        /// Virtual, so a subclass can change or wrap the batch before it reaches ProcessLog.
        /// </summary>
        protected virtual void ProcessLegacyLogEntries(Oid lorvinoOid, LegacyLogMessageData[] logMessages)
        {
            this.legacyLogProcessor.ProcessLog(Source, lorvinoOid, logMessages);
        }
    }
}
