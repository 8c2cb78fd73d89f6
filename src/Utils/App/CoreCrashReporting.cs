/*
 * Supplies the Raygun client and base tags that the shared crash-reporting base class uses for
 * this app. The client is a static field, so every instance reports through the same client, and
 * the tag list holds only "core".
 */
using Mindscape.Raygun4Net;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using System.Collections.Generic;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreCrashReporting : CrashReporting
    {
        public CoreCrashReporting(IStructuredLogging structuredLogging) : base(structuredLogging)
        {
        }

        /// <summary>
        /// Static, so one client is built once per process and shared by all instances.
        /// </summary>
        private static readonly RaygunClient CrashReportingClient = new RaygunClient("YOUR_RAYGUN_API_KEY");
        public override RaygunClient CrashClient => CrashReportingClient;

        private static readonly IEnumerable<string> CoreBaseTags = new List<string> { "core" };
        public override IEnumerable<string> BaseTags => CoreBaseTags;
    }
}
