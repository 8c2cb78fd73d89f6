/*
 * Tests the Flash legacy log handler. It takes a POST to the log URL whose form body carries
 * lorvino_id and data, a zlib-compressed base64 JSON array of messages. The handler resolves the
 * lid to an oid through the descriptor filter and adds the oid and the desktop's session, version
 * and network status to each message. It then writes the array, compressed again, into the
 * structured log file as an entry marked with the FlashPlayer legacy source. Each test instance
 * writes to its own log file, which Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.Logging;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.Cef.Interfaces;
using Lorvino.Desktop.Utils.Cef.RequestHandling;
using Lorvino.Desktop.Utils.Logging;
using Newtonsoft.Json.Linq;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Desktop.Tests.Feedback
{
    public sealed class EditorTelemetryTests : IDisposable
    {
        /// <summary>
        /// The handler claims requests sent to this URL, as the first test checks with
        /// IsProcessingRequest.
        /// </summary>
        private const string LogUrl = "https://hslogger-app.slides.example/log/";

        private readonly LoggingManager loggingManager = new LoggingManager();
        private readonly CompressionLibrary compression = new CompressionLibrary();
        private readonly FlashLegacyLogHandler handler;
        private readonly LegacyLogProcessor processor;
        private readonly ILorvinoDescriptorFilter descriptors;

        public EditorTelemetryTests()
        {
            // A unique name per instance keeps parallel tests from sharing a log file; ReadLog and
            // Dispose both use the resulting LogFilePath.
            this.loggingManager.Initialize("legacy-log-tests-" + Guid.NewGuid().ToString("N"));
            // Only lid-1 resolves, to oid-1; any other lid gets null.
            this.descriptors = StoreFake.Of<ILorvinoDescriptorFilter>(fake => fake.Answer("GetLorvinoDescriptorByLid", arguments =>
                ((Lid)arguments[0]).Value == "lid-1" ? new LorvinoDescriptor { Lid = Lid.Create("lid-1"), Oid = Oid.Create("oid-1") } : null));
            // These two values are expected to appear in every logged message as
            // desktop_app_session_id and desktop_app_version.
            var environment = StoreFake.Of<IEnvironmentInfoProvider>(fake => fake.Returns("get_SessionId", "session-7").Returns("get_AppVersion", "6.1"));
            this.processor = new LegacyLogProcessor(new LegacyLoggingManager(),
                                                   new LogObjectFactory(this.loggingManager),
                                                   new SerializationHelper(),
                                                   this.compression,
                                                   environment,
                                                   StoreFake.Of<IConnectionHealthChecker>(fake => fake.Returns("get_IsOnline", true)),
                                                   new StructuredLogging(this.loggingManager));
            this.handler = new FlashLegacyLogHandler(StoreFake.Of<IFlashSpeedTestLogger>(), this.processor, this.descriptors);
        }

        [Fact]
        public async Task CompressedLogRequest_IsWrittenToTheStructuredLogWithItsAndTheDesktopsFields()
        {
            string data = this.compression.CompressWithZlibAndConvertToBase64("[{\"event\":\"slide_added\",\"count\":3}]");
            // The base64 text is escaped because its +, / and = characters would otherwise be
            // misread in a form body.
            CefRequest request = CreateRequest("lorvino_id=lid-1&data=" + Uri.EscapeDataString(data));

            Assert.True(this.handler.IsProcessingRequest(request));
            CefRequestResponse response = await this.handler.ProcessRequestAsync(request);

            Assert.Equal("{\"success\":true}", Encoding.UTF8.GetString(response.Data));
            JObject entry = ReadLog().Single(line => (string)line["legacy_source"] == "FlashPlayer");
            // The entry's data field is again compressed base64, so it is decoded and decompressed
            // to check the enriched message.
            var message = (JObject)JArray.Parse(this.compression.DecompressWithZlib(Convert.FromBase64String((string)entry["data"]))).Single();
            Assert.Equal("slide_added", (string)message["event"]);
            Assert.Equal(3, (int)message["count"]);
            Assert.Equal("oid-1", (string)message["oid"]);
            Assert.Equal("session-7", (string)message["desktop_app_session_id"]);
            Assert.Equal("6.1", (string)message["desktop_app_version"]);
            Assert.Equal("online", (string)message["desktop_app_network_status"]);
        }

        [Fact]
        public async Task MalformedLogRequest_IsAnsweredAndOnlyItsErrorIsLogged()
        {
            // This is not valid base64, so decoding fails with the FormatException the log entry
            // is expected to name.
            CefRequest request = CreateRequest("lorvino_id=lid-1&data=" + Uri.EscapeDataString("not zlib in base64!"));

            CefRequestResponse response = await this.handler.ProcessRequestAsync(request);

            Assert.Equal("{\"success\":true}", Encoding.UTF8.GetString(response.Data));
            // Single requires exactly one line, so the only thing written is the error, with no
            // FlashPlayer entry, while the caller is still told the request succeeded.
            JObject entry = ReadLog().Single();
            Assert.Equal("error", (string)entry["level"]);
            Assert.Equal(typeof(FormatException).FullName, (string)entry["exception"]);
        }

        [Fact]
        public async Task SpeedTestResult_GoesToTheSpeedTestLoggerAndTheOtherEntriesToTheLog()
        {
            // The fake answers true only for text starting with "fps total". The test expects the
            // accepted message to be left out of the log and only the other one logged.
            var speedTestLogger = StoreFake.Of<IFlashSpeedTestLogger>(fake => fake.Answer("LogFpsResult", arguments => ((string)arguments[2]).StartsWith("fps total")));
            var speedTestHandler = new FlashLegacyLogHandler(speedTestLogger, this.processor, this.descriptors) { ProcessId = "process-1" };
            string data = this.compression.CompressWithZlibAndConvertToBase64("[{\"message\":\"fps total 300\"},{\"event\":\"slide_added\"}]");

            await speedTestHandler.ProcessRequestAsync(CreateRequest("lorvino_id=lid-1&data=" + Uri.EscapeDataString(data)));

            // The speed-test logger is expected to get the handler's ProcessId, the resolved oid
            // and the message text, in that order.
            Assert.Equal(new object[] { "process-1", Oid.Create("oid-1"), "fps total 300" }, StoreFake.Behind(speedTestLogger).CallsOf("LogFpsResult").Single());
            JObject entry = ReadLog().Single(line => (string)line["legacy_source"] == "FlashPlayer");
            var message = (JObject)JArray.Parse(this.compression.DecompressWithZlib(Convert.FromBase64String((string)entry["data"]))).Single();
            Assert.Equal("slide_added", (string)message["event"]);
        }

        public void Dispose()
        {
            File.Delete(this.loggingManager.LogFilePath);
        }

        private JObject[] ReadLog()
        {
            // The log holds one JSON object per line.
            return File.ReadAllLines(this.loggingManager.LogFilePath).Select(JObject.Parse).ToArray();
        }

        /// <summary>
        /// Builds a POST to the log URL whose whole form body is a single UTF-8 bytes element.
        /// </summary>
        private static CefRequest CreateRequest(string formBody)
        {
            CefPostDataElement element = CefPostDataElement.Create();
            element.SetToBytes(Encoding.UTF8.GetBytes(formBody));
            CefPostData postData = CefPostData.Create();
            postData.Add(element);
            CefRequest request = CefRequest.Create();
            request.Url = LogUrl;
            request.Method = "POST";
            request.PostData = postData;
            return request;
        }
    }
}
