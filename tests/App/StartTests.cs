/*
 * Checks the start-up pieces: how CoreArgumentParser splits command-line arguments into .pez
 * paths, the bring-to-front switch and the arguments left for the browser engine, and how
 * CoreSingleInstance makes a second copy with the same id hand its parsed paths to the first. It
 * also checks that CoreCrashReporting hands an exception to its client. The single-instance test
 * parses each parser before building its instance, and captures what arrives through the
 * ReceivingSingleInstance subclass.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvino.Desktop.Utils.App;
using Xunit;

namespace Lorvino.Desktop.Tests.App
{
    public class StartTests
    {
        [Fact]
        public void ArgumentParser_TakesPezPathsApartFromTheEngineArguments()
        {
            var parser = new CoreArgumentParser();

            // The .pez match ignores case, so "B.PEZ" counts as a path, while "--lang=de" and
            // "notes.txt" stay for the engine in their original order.
            Assert.True(parser.Parse(new[] { "--lang=de", @"C:\talks\a.pez", "B.PEZ", "notes.txt" }));

            Assert.Equal(new[] { @"C:\talks\a.pez", "B.PEZ" }, parser.PezFilePaths);
            Assert.Equal(new[] { "--lang=de", "notes.txt" }, parser.CefArguments);
            Assert.True(parser.HavePezFilePathArgument);
            Assert.False(parser.BringToFrontAfterStart);
        }

        [Fact]
        public void ArgumentParser_ReadsBringToFrontAndKeepsItFromTheEngine()
        {
            var parser = new CoreArgumentParser();

            // The return value of Parse is not checked here; the switch is removed from
            // CefArguments and no path is found.
            parser.Parse(new[] { "--bring-to-front", "--lang=de" });

            Assert.True(parser.BringToFrontAfterStart);
            Assert.Equal(new[] { "--lang=de" }, parser.CefArguments);
            Assert.False(parser.HavePezFilePathArgument);
        }

        [Fact]
        public void SingleInstance_SecondCopyIsRefusedAndHandsItsPezPathsToTheFirst()
        {
            // A fresh GUID puts both instances on an id that no other test uses.
            string uniqueId = Guid.NewGuid().ToString();
            var firstParser = new CoreArgumentParser();
            firstParser.Parse(new string[0]);
            var secondParser = new CoreArgumentParser();
            secondParser.Parse(new[] { "a.pez", @"C:\talks\b.pez" });

            using (var first = new ReceivingSingleInstance(uniqueId, firstParser))
            using (var second = new CoreSingleInstance(uniqueId, secondParser))
            {
                // Order matters: the first call claims the id and returns true, so the second
                // finds it taken, returns false and sends its paths.
                Assert.True(first.CheckAndNotify());
                Assert.False(second.CheckAndNotify());

                // Delivery is asynchronous, so the test waits up to ten seconds; the paths arrive
                // joined by ';' in argument order.
                Assert.True(first.Received.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(@"a.pez;C:\talks\b.pez", first.Received.Result);
            }
        }

        [Fact]
        public void CrashReporting_HandsTheCrashToItsRaygunClientTaggedCore()
        {
            // Built with null; the report is still expected to land in CrashClient.SentReports
            // with the "core" tag.
            var crashReporting = new CoreCrashReporting(null);
            var crash = new InvalidOperationException("start failed");

            crashReporting.ReportCrash(crash, null);

            var report = crashReporting.CrashClient.SentReports.Single(sent => sent.Exception == crash);
            Assert.Contains("core", report.Tags);
        }

        private class ReceivingSingleInstance : CoreSingleInstance
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps the test's continuation off the thread that
            /// calls TrySetResult, so the receiving callback returns without running test code
            /// inline.
            /// </summary>
            private readonly TaskCompletionSource<string> received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            public ReceivingSingleInstance(string uniqueId, CoreArgumentParser argumentParser)
                : base(uniqueId, argumentParser)
            {
            }

            public Task<string> Received
            {
                get { return this.received.Task; }
            }

            /// <summary>
            /// Replaces the base handling; only the first string is kept, because TrySetResult
            /// ignores any later one.
            /// </summary>
            protected override Task OnStringDataReceivedAsync(string stringData, CancellationToken cancellationToken)
            {
                this.received.TrySetResult(stringData);
                return Task.CompletedTask;
            }
        }
    }
}
