using System;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Online id of a presentation, given by the server when it is first uploaded.
    /// </summary>
    [JsonConverter(typeof(IdJsonConverter))]
    public sealed class Oid : IEquatable<Oid>
    {
        private Oid(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// Returns null for a null or blank value, so a missing id stays missing.
        /// </summary>
        public static Oid Create(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return new Oid(value.Trim());
        }

        public bool Equals(Oid other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Oid);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(Value);
        }

        public override string ToString()
        {
            return Value;
        }

        public static bool operator ==(Oid left, Oid right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(Oid left, Oid right)
        {
            return !(left == right);
        }
    }
}
