/*
 * Parses space-separated FPS test result lines and records the measured values, keeping only every
 * second qualifying line for each process and oid pair. A lock-guarded list of "processId - oid"
 * keys flips between a first and a second state on each qualifying line. The first line of each
 * pair is dropped, and the second adds a structured log entry and writes a text file. Lines that
 * fail the format check leave that state untouched.
 */
using Lorvino.Desktop.Utils.Cef.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashSpeedTestLogger : IFlashSpeedTestLogger
    {
        private const string SpeedTestResultDirectory = "speedtest";
        /// <summary>
        /// Formatted with the oid's string form, so an oid printing as "abc" writes
        /// "abc_flashfps.txt" under the speedtest directory.
        /// </summary>
        private const string SpeedTestResultFpsFilename = "{0}_flashfps.txt";

        private readonly object lockObject;
        /// <summary>
        /// Holds keys whose first result has been seen and whose second has not yet arrived; read
        /// and changed only under lockObject.
        /// </summary>
        private readonly List<string> startedFpsTests;
        private readonly IStructuredLogging structuredLogging;
        private readonly IFileManager fileManager;

        public FlashSpeedTestLogger(IStructuredLogging structuredLogging, IFileManager fileManager)
        {
            this.structuredLogging = structuredLogging;
            this.fileManager = fileManager;
            this.lockObject = new object();
            this.startedFpsTests = new List<string>();
        }

        public bool LogFpsResult(string processId, Oid oid, string fpsTestResult)
        {
            var fpsTestResultSplit = fpsTestResult.Split(' ');
            // Needs at least 18 tokens with "total" as the second, so every index read below (2,
            // 4, 13, 17) exists.
            if (fpsTestResultSplit.Length < 18 || fpsTestResultSplit[1] != "total")
            {
                return false;
            }

            // Results alternate per key: the first, third, fifth and later odd results return
            // false here, and only the even ones are logged.
            if (this.IsFirstFpsResult(processId, oid))
            {
                return false;
            }

            // The Parse calls throw on non-numeric tokens; the two doubles use the invariant
            // culture so "12.5" reads the same under any locale.
            var frames = int.Parse(fpsTestResultSplit[2]);
            var average = double.Parse(fpsTestResultSplit[4], CultureInfo.InvariantCulture);
            var p95 = double.Parse(fpsTestResultSplit[13], CultureInfo.InvariantCulture);
            var pLag = int.Parse(fpsTestResultSplit[17]);

            this.structuredLogging
                .Create(
                    ActionLogFieldValues.SpeedTestResult,
                    ObjectLogFieldValues.None,
                    TriggerLogFieldValues.ApplicationStartup)
                .WithLorvinoIds(oid, Lid.Empty)
                .WithField("frames", frames.ToString(), false)
                .WithField("average", average.ToString("0.0", CultureInfo.InvariantCulture), false)
                .WithField("p95", p95.ToString("0.0", CultureInfo.InvariantCulture), false)
                .WithField("lag", pLag.ToString(), false)
                .Log();

            // The file holds four lines in this order: frames, average, p95 and lag.
            var speedTestResultContent = string.Join(Environment.NewLine, new object[] { frames, average, p95, pLag });
            this.fileManager.WriteTextFile(SpeedTestResultDirectory, string.Format(SpeedTestResultFpsFilename, oid), speedTestResultContent);

            return true;
        }

        private bool IsFirstFpsResult(string processId, Oid oid)
        {
            lock (this.lockObject)
            {
                var key = processId + " - " + oid.Value;
                // Remove returns true only when the key was pending, which closes the pair so the
                // next result for this key starts a new one.
                if (this.startedFpsTests.Remove(key))
                {
                    return false;
                }

                this.startedFpsTests.Add(key);
                return true;
            }
        }
    }
}
