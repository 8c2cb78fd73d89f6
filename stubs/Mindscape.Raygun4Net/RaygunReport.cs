// Stand-in for Mindscape.Raygun4Net (the Raygun crash reporting client): sends nothing, keeps every report it was given.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mindscape.Raygun4Net
{
    /// <summary>
    /// One report as the client was given it: the exception, its tags and the custom data.
    /// </summary>
    public class RaygunReport
    {
        internal RaygunReport(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            this.Exception = exception;
            this.Tags = tags == null ? new List<string>() : new List<string>(tags);
            this.UserCustomData = userCustomData;
        }

        public Exception Exception { get; private set; }

        public IReadOnlyList<string> Tags { get; private set; }

        /// <summary>
        /// The custom data as given (null when none was given).
        /// </summary>
        public IDictionary UserCustomData { get; private set; }
    }
}
