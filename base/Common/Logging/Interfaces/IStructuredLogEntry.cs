/*
 * A fluent builder for one structured log entry. It has no container export, so entries come from
 * IStructuredLogging.Create or ILogObjectFactory.CreateLegacyLogEntry. Each call returns the entry
 * it was given, so fields can be chained before one of the void Log members ends the chain.
 */
using System;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// A structured log entry being built; the With* members add fields and return the same entry, the Log* members write it.
    /// </summary>
    public interface IStructuredLogEntry
    {
        IStructuredLogEntry WithFeature(FeatureLogFieldValues feature);

        IStructuredLogEntry WithProcessId(string processId);

        IStructuredLogEntry WithLorvinoIds(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// These three overloads attach whichever presentation ids the caller holds.
        /// </summary>
        IStructuredLogEntry WithLorvinoIds(Oid oid);

        IStructuredLogEntry WithLorvinoIds(Oid oid, Lid lid);

        IStructuredLogEntry WithDetailedLorvinoInfo(LorvinoDescriptor lorvinoDescriptor);

        IStructuredLogEntry WithInvalidSyncedVersionInfo(uint syncedVersion, uint uploadedVersion);

        IStructuredLogEntry WithNextVersion(Version nextVersion);

        IStructuredLogEntry WithErrorMessage(string errorMessage);

        /// <summary>
        /// The flag defaults to true, so plain calls pass the value as a string.
        /// </summary>
        IStructuredLogEntry WithField(string name, string value, bool isStringValue = true);

        IStructuredLogEntry WithField(string name, int value);

        /// <summary>
        /// The struct, Enum constraint limits TEnum to enum types, such as the LogFields enums.
        /// </summary>
        IStructuredLogEntry WithField<TEnum>(string name, TEnum value) where TEnum : struct, Enum;

        IStructuredLogEntry WithEnumFieldIf<TEnum>(bool condition, string name, TEnum value) where TEnum : struct, Enum;

        IStructuredLogEntry AddField<TEnum>(string name, TEnum value) where TEnum : struct, Enum;

        /// <summary>
        /// These return void, so they end a chain.
        /// </summary>
        void Log();

        void LogError();

        void LogWithStatus(StatusLogFieldValues status);

        /// <summary>
        /// Takes a bool where the other overload takes a StatusLogFieldValues.
        /// </summary>
        void LogWithStatus(bool isSucceeded);
    }
}
