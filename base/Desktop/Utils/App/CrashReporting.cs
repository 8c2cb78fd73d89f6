using System;
using System.Collections.Generic;
using System.Linq;
using JalleRio.Windows.Common.Logging.Interfaces;
using Mindscape.Raygun4Net;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Reports a crash through the program's Raygun client, tagged with the program's base tags, and logs
    /// it when structured logging is at hand.
    /// </summary>
    public abstract class CrashReporting
    {
        private readonly IStructuredLogging structuredLogging;

        protected CrashReporting(IStructuredLogging structuredLogging)
        {
            this.structuredLogging = structuredLogging;
        }

        public abstract RaygunClient CrashClient { get; }

        public abstract IEnumerable<string> BaseTags { get; }

        /// <summary>
        /// Sends the exception tagged with BaseTags and the given tags (which may be null).
        /// </summary>
        public void ReportCrash(Exception exception, IEnumerable<string> tags)
        {
            if (this.structuredLogging != null)
            {
                this.structuredLogging.LogException(exception);
            }

            var allTags = (this.BaseTags ?? Enumerable.Empty<string>()).Concat(tags ?? Enumerable.Empty<string>()).Distinct().ToList();
            this.CrashClient.Send(exception, allTags, null);
        }
    }
}
