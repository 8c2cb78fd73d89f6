using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Utils.Cef.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Lorvino.Desktop.Utils.CEF.RequestHandling.Flash;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    /// <summary>
    /// Log entries from the plug-in component are tagged with the FlashPlayer source before the
    /// shared legacy processing.
    /// </summary>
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

        public string ProcessId { get; set; }

        protected override LegacySourceFieldValues Source
        {
            get { return LegacySourceFieldValues.FlashPlayer; }
        }

        /// <summary>
        /// Passes entries straight to the base processing; the speed test logger is held but not
        /// called here.
        /// </summary>
        protected override void ProcessLegacyLogEntries(Oid lorvinoOid, LegacyLogMessageData[] logMessages)
        {
            base.ProcessLegacyLogEntries(lorvinoOid, logMessages);
        }
    }
}
