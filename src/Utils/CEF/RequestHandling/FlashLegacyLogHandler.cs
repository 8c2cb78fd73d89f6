/*
 * Processes legacy log entries under the FlashPlayer source and takes speed test results out
 * before the remaining entries reach the base processing. ProcessId is set from outside and passed
 * with each candidate message to the speed test logger.
 */
using System.Linq;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Utils.Cef.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Lorvino.Desktop.Utils.CEF.RequestHandling.Flash;
using Newtonsoft.Json.Linq;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashLegacyLogHandler : LegacyLogHandler, IFlashLegacyLogHandler
    {
        private readonly IFlashSpeedTestLogger flashSpeedTestLogger;

        public FlashLegacyLogHandler(
            IFlashSpeedTestLogger flashSpeedTestLogger,
            ILegacyLogProcessor legacyLogProcessor,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter)
                : base(legacyLogProcessor, lorvinoDescriptorFilter)
        {
            this.flashSpeedTestLogger = flashSpeedTestLogger;
        }

        /// <summary>
        /// This value is passed unchanged to LogFpsResult and stays null until it is assigned.
        /// </summary>
        public string ProcessId { get; set; }

        protected override LegacySourceFieldValues Source
        {
            get { return LegacySourceFieldValues.FlashPlayer; }
        }

        /// <summary>
        /// Speed test results go to the speed test logger; the other entries to the base processing.
        /// </summary>
        protected override void ProcessLegacyLogEntries(Oid lorvinoOid, LegacyLogMessageData[] logMessages)
        {
            // A message is removed only when its "message" field is a JSON string and LogFpsResult
            // returns true for it; messages with a missing or non-string field, or that the logger
            // rejects, are kept. ToArray runs the filter, and with it LogFpsResult, once per
            // message.
            var otherMessages = logMessages.Where(message => !(message.Fields.TryGetValue("message", out var text) && text.Type == JTokenType.String
                && flashSpeedTestLogger.LogFpsResult(ProcessId, lorvinoOid, (string)text))).ToArray();
            // The base call is skipped when the input is empty or every message was taken as a
            // speed test result.
            if (otherMessages.Length > 0)
            {
                base.ProcessLegacyLogEntries(lorvinoOid, otherMessages);
            }
        }
    }
}
