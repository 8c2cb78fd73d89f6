// Stand-in for Mindscape.Raygun4Net (the Raygun crash reporting client): sends nothing, keeps every report it was given.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mindscape.Raygun4Net
{
    /// <summary>
    /// Sends crash reports to the Raygun service under an API key; the stand-in keeps them in SentReports instead.
    /// </summary>
    public class RaygunClient
    {
        private readonly object syncRoot = new object();
        private readonly List<RaygunReport> sentReports = new List<RaygunReport>();

        /// <summary>
        /// The API key only addressed the online service, which the stand-in never reaches.
        /// </summary>
        public RaygunClient(string apiKey)
        {
        }

        /// <summary>
        /// The reports sent so far, oldest first.
        /// </summary>
        public IReadOnlyList<RaygunReport> SentReports
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.sentReports.ToArray();
                }
            }
        }

        public void Send(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            if (exception == null)
            {
                return;
            }

            RaygunReport report = new RaygunReport(exception, tags, userCustomData);
            lock (this.syncRoot)
            {
                this.sentReports.Add(report);
            }
        }
    }
}
