/*
 * Packs batches of legacy log messages into one log entry. Each message is stamped with the Oid
 * and desktop session fields. The batch is serialized to JSON, zlib-compressed and Base64-encoded
 * into a single string, wrapped with its source by the factory and passed to the legacy logging
 * manager. GetLogEntries does the reverse: it decodes Base64, decompresses and deserializes.
 */
using System;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace Lorvino.Desktop.Utils.Logging
{
    public class LegacyLogProcessor : ILegacyLogProcessor
    {
        private readonly ILegacyLoggingManager legacyLoggingManager;
        private readonly ILogObjectFactory logObjectFactory;
        private readonly ISerializationHelper serializationHelper;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IStructuredLogging structuredLogging;

        public LegacyLogProcessor(ILegacyLoggingManager legacyLoggingManager, ILogObjectFactory logObjectFactory,
            ISerializationHelper serializationHelper, ICompressionLibrary compressionLibrary,
            IEnvironmentInfoProvider environmentInfoProvider, IConnectionHealthChecker connectionHealthChecker,
            IStructuredLogging structuredLogging)
        {
            this.legacyLoggingManager = legacyLoggingManager;
            this.logObjectFactory = logObjectFactory;
            this.serializationHelper = serializationHelper;
            this.compressionLibrary = compressionLibrary;
            this.environmentInfoProvider = environmentInfoProvider;
            this.connectionHealthChecker = connectionHealthChecker;
            this.structuredLogging = structuredLogging;
        }

        public void ProcessLog(LegacySourceFieldValues source, Oid oid, LegacyLogMessageData[] logMessages)
        {
            foreach (var message in logMessages)
            {
                // An invalid Oid leaves each message's existing Oid in place instead of
                // overwriting it.
                if (oid.IsValid())
                    message.Oid = oid;

                // Desktop fields overwrite any values the messages arrived with.
                AddDesktopSpecificFields(message);
            }

            // The whole array becomes one encoded string, so each call produces exactly one log
            // entry, even for an empty array.
            var data = CreateLogData(logMessages);
            var logEntry = logObjectFactory.CreateLegacyLogEntry(source, data);
            legacyLoggingManager.Log(logEntry);
        }

        /// <summary>
        /// Returns null instead of throwing when the input cannot be decoded, decompressed or
        /// deserialized, so callers must check for null.
        /// </summary>
        public LegacyLogMessageData[] GetLogEntries(string logDataBase64)
        {
            try
            {
                // Invalid Base64 throws FormatException and null input throws
                // ArgumentNullException. The catch below handles both.
                var compressedData = Convert.FromBase64String(logDataBase64);
                var data = compressionLibrary.DecompressWithZlib(compressedData);
                return serializationHelper.Deserialize<LegacyLogMessageData[]>(data);
            }
            catch (Exception ex)
            {
                structuredLogging.LogException(ex);
                return null;
            }
        }

        private string CreateLogData(LegacyLogMessageData[] logMessages)
        {
            var json = serializationHelper.Serialize(logMessages);
            return compressionLibrary.CompressWithZlibAndConvertToBase64(json);
        }

        /// <summary>
        /// Values are read when this is called, so the network status reflects the moment of
        /// stamping, not when the message was created.
        /// </summary>
        public void AddDesktopSpecificFields(LegacyLogMessageData logMessage)
        {
            logMessage.DesktopAppSessionId = environmentInfoProvider.SessionId;
            // The IsOnline flag is turned into a string by the ToNetworkConnectionString
            // extension.
            logMessage.DesktopAppNetworkStatus = connectionHealthChecker.IsOnline.ToNetworkConnectionString();
            logMessage.DesktopAppLanguage = environmentInfoProvider.Language;
            logMessage.DesktopOS = environmentInfoProvider.OsVersion;
            logMessage.DesktopAppVersion = environmentInfoProvider.AppVersion;
        }
    }
}
