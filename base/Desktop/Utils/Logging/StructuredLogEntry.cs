/*
 * Collects named fields for one log entry in a dictionary through chained calls that each return
 * the same entry. When logged, it serialises the dictionary as one JSON object and appends it as a
 * line through the logging manager. Setting a name twice keeps the last value. Logging adds level
 * and time fields and may be called more than once; each call writes the fields gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using Newtonsoft.Json;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// One structured log entry: its fields are collected, then written as a JSON line when it is logged.
    /// </summary>
    public class StructuredLogEntry : IStructuredLogEntry
    {
        private readonly LoggingManager loggingManager;
        /// <summary>
        /// Values are string, int, double or null, so the serialiser writes them as JSON strings,
        /// numbers or null.
        /// </summary>
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public StructuredLogEntry(LoggingManager loggingManager)
        {
            this.loggingManager = loggingManager;
        }

        public IStructuredLogEntry WithFeature(FeatureLogFieldValues feature) => WithField("feature", feature);

        public IStructuredLogEntry WithProcessId(string processId) => WithField("process_id", processId);

        /// <summary>
        /// A null descriptor gives a null oid and lid, and both are still written as null fields.
        /// </summary>
        public IStructuredLogEntry WithLorvinoIds(LorvinoDescriptor lorvinoDescriptor) => WithLorvinoIds(lorvinoDescriptor?.Oid, lorvinoDescriptor?.Lid);

        public IStructuredLogEntry WithLorvinoIds(Oid oid) => WithField("oid", oid?.ToString());

        public IStructuredLogEntry WithLorvinoIds(Oid oid, Lid lid) => WithLorvinoIds(oid).WithField("lid", lid?.ToString());

        public IStructuredLogEntry WithDetailedLorvinoInfo(LorvinoDescriptor lorvinoDescriptor)
        {
            // A missing OnlineVersion becomes 0. The synced version is formatted invariantly and
            // passed as a non-string value, so "7" is written as the number 7, while a missing
            // version is written as null.
            return WithLorvinoIds(lorvinoDescriptor)
                .WithField("online_version", (int)(lorvinoDescriptor?.OnlineVersion ?? 0))
                .WithField("synced_version", lorvinoDescriptor?.SyncedVersion?.ToString(CultureInfo.InvariantCulture), false)
                .WithField("hash", lorvinoDescriptor?.Hash);
        }

        public IStructuredLogEntry WithInvalidSyncedVersionInfo(uint syncedVersion, uint uploadedVersion)
        {
            // The uint versions are cast to int, so a value above int.MaxValue is written
            // negative; for example, 4294967295 is logged as -1.
            return WithField("synced_version", (int)syncedVersion).WithField("uploaded_version", (int)uploadedVersion);
        }

        public IStructuredLogEntry WithNextVersion(Version nextVersion) => WithField("next_version", nextVersion?.ToString());

        public IStructuredLogEntry WithErrorMessage(string errorMessage) => WithField("error_message", errorMessage);

        /// <summary>
        /// A value that is not a string value (a number the caller formatted) is written unquoted.
        /// </summary>
        public IStructuredLogEntry WithField(string name, string value, bool isStringValue = true)
        {
            // A value is stored as a double only when the caller marks it non-string and it parses
            // as an invariant-culture float. So "3.5" is written as 3.5, but "1,000" and "abc"
            // stay strings, because Float allows no thousands separator.
            if (value != null && !isStringValue && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                this.fields[name] = number;
            }
            else
            {
                this.fields[name] = value;
            }

            return this;
        }

        public IStructuredLogEntry WithField(string name, int value)
        {
            this.fields[name] = value;
            return this;
        }

        /// <summary>
        /// Enums are stored by name, not by number.
        /// </summary>
        public IStructuredLogEntry WithField<TEnum>(string name, TEnum value) where TEnum : struct, Enum => WithField(name, value.ToString());

        public IStructuredLogEntry WithEnumFieldIf<TEnum>(bool condition, string name, TEnum value) where TEnum : struct, Enum
        {
            // When the condition is false, the entry is returned unchanged and no field is added.
            return condition ? WithField(name, value) : this;
        }

        public IStructuredLogEntry AddField<TEnum>(string name, TEnum value) where TEnum : struct, Enum => WithField(name, value);

        public void Log() => Write("info");

        public void LogError() => Write("error");

        public void LogWithStatus(StatusLogFieldValues status)
        {
            // The status is added before writing. Fail raises the level to error; every other
            // status is info.
            WithField("status", status);
            Write(status == StatusLogFieldValues.Fail ? "error" : "info");
        }

        public void LogWithStatus(bool isSucceeded) => LogWithStatus(isSucceeded ? StatusLogFieldValues.Success : StatusLogFieldValues.Fail);

        private void Write(string level)
        {
            // These are set just before serialising, so they overwrite any caller fields with the
            // same names. The time records when the entry was written, not when it was created.
            this.fields["level"] = level;
            this.fields["time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            this.loggingManager.WriteLine(JsonConvert.SerializeObject(this.fields));
        }
    }
}
